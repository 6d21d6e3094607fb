/*
 * Maps a difficulty number to a feature value in one of two modes chosen by the constructor. One
 * mode interpolates linearly between a start and an end value across a difficulty range; the other
 * reads a lookup table built with AddRepeatingValuesRange.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Tortavel.Kubiko.Data
{
	public class GameplayFeature
	{
		private bool _useValues;
		private int _startDifficulty;
		private int _difficultyRange;
		private float _startValue;
		private float _endValue;
		private int[] _values;

		public GameplayFeature (int startDifficulty, int difficultyRange) : this(startDifficulty, difficultyRange, 0f, 1f)
		{
		}

		public GameplayFeature (int startDifficulty, int difficultyRange, float startValue, float endValue)
		{
			_startDifficulty = startDifficulty;
			_difficultyRange = difficultyRange;
			_startValue = startValue;
			_endValue = endValue;
		}

		public GameplayFeature(int startDifficulty)
		{
			_useValues = true;
			_startDifficulty = startDifficulty;
			_values = new int[0];
		}

		/// <summary>
		/// Appends the value repeat times: (3,2) then (5,1) gives [3,3,5]. Only for instances from
		/// the one-argument constructor; otherwise _values is null and the list constructor throws.
		/// </summary>
		public void AddRepeatingValuesRange(int value, int repeat)
		{
			List<int> list = new List<int>(_values);

			for (int i=0; i< repeat; i++)
			{
				list.Add(value);
			}
			_values = list.ToArray();
			list.Clear();
		}

		public bool IsActive(int difficulty)
		{
			return _startDifficulty <= difficulty && difficulty < _startDifficulty + _difficultyRange;
		}

		public float GetValue(int difficulty)
		{
			if (_useValues)
			{
				// The index is clamped into the table, so with [3,3,5] anything past the end
				// returns 5; an empty table still throws.
				int index = difficulty - _startDifficulty;

				if (index < 0)
				{
					index = 0;
				}

				if (index >= _values.Length)
				{
					index = _values.Length -1;
				}
				return _values[index];
			}else
			{
				int localDifficulty = difficulty - _startDifficulty;
				// Range 5 starting at 10 maps difficulty 12 to 2/4 = 0.5; Max keeps a range of 0
				// or 1 from dividing by zero.
				float v = (float)localDifficulty/(float)Mathf.Max(_difficultyRange-1, 1);

				if (v < 0f)
				{
					// Below the start difficulty this returns 0, not _startValue.
					return 0f;
				}

				if (v > 1f)
				{
					v = 1f;
				}

				float diff = _endValue - _startValue;
				return _startValue + diff*v;
			}
		}
	}
}
