namespace Tortavel.Kubiko.Gameplay
{
    public enum RotationAxis
    {
        None,
        X,
        Y,
        Z
    }

    /// <summary>
    /// The side the assembled model faces: the puzzle counts as solved in each of them.
    /// </summary>
    public enum AssembleDirection
    {
        None,
        Front,
        Left,
        Back,
        Right
    }
}
