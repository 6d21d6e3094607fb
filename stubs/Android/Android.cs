// Stand-ins for the Android device plug-ins (Etcetera's mail composer, StuckPixel's share sheet):
// they print what would be sent or shared.
using System;

public static class EtceteraAndroid
{
    public static void showEmailComposer(string toAddress, string subject, string text, bool isHTML)
    {
        Console.WriteLine("[mail] to: " + toAddress + ", subject: " + subject);
    }
}

namespace StuckPixel
{
    public static class SPAndroidShare
    {
        public static void ShareScreenBytes(string title, string message, bool screenshot)
        {
            Console.WriteLine("[share] " + title + (screenshot ? " (screenshot): " : ": ") + message);
        }
    }
}
