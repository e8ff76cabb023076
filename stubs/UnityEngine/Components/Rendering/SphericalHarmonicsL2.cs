// Stand-in for UnityEngine.Rendering.SphericalHarmonicsL2: 27 floats (9 coefficients for each of r, g, b), blittable as Unity's.
using System;
using System.Runtime.InteropServices;

namespace UnityEngine.Rendering
{
	[StructLayout(LayoutKind.Sequential)]
	public struct SphericalHarmonicsL2
	{
		private float shr0, shr1, shr2, shr3, shr4, shr5, shr6, shr7, shr8;
		private float shg0, shg1, shg2, shg3, shg4, shg5, shg6, shg7, shg8;
		private float shb0, shb1, shb2, shb3, shb4, shb5, shb6, shb7, shb8;

		// [rgb, coefficient]: rgb 0..2 (red, green, blue), coefficient 0..8.
		public float this[int _rgb, int _coefficient]
		{
			get
			{
				switch (Index(_rgb, _coefficient))
				{
					case 0: return shr0;
					case 1: return shr1;
					case 2: return shr2;
					case 3: return shr3;
					case 4: return shr4;
					case 5: return shr5;
					case 6: return shr6;
					case 7: return shr7;
					case 8: return shr8;
					case 9: return shg0;
					case 10: return shg1;
					case 11: return shg2;
					case 12: return shg3;
					case 13: return shg4;
					case 14: return shg5;
					case 15: return shg6;
					case 16: return shg7;
					case 17: return shg8;
					case 18: return shb0;
					case 19: return shb1;
					case 20: return shb2;
					case 21: return shb3;
					case 22: return shb4;
					case 23: return shb5;
					case 24: return shb6;
					case 25: return shb7;
					default: return shb8;
				}
			}
			set
			{
				switch (Index(_rgb, _coefficient))
				{
					case 0: shr0 = value; break;
					case 1: shr1 = value; break;
					case 2: shr2 = value; break;
					case 3: shr3 = value; break;
					case 4: shr4 = value; break;
					case 5: shr5 = value; break;
					case 6: shr6 = value; break;
					case 7: shr7 = value; break;
					case 8: shr8 = value; break;
					case 9: shg0 = value; break;
					case 10: shg1 = value; break;
					case 11: shg2 = value; break;
					case 12: shg3 = value; break;
					case 13: shg4 = value; break;
					case 14: shg5 = value; break;
					case 15: shg6 = value; break;
					case 16: shg7 = value; break;
					case 17: shg8 = value; break;
					case 18: shb0 = value; break;
					case 19: shb1 = value; break;
					case 20: shb2 = value; break;
					case 21: shb3 = value; break;
					case 22: shb4 = value; break;
					case 23: shb5 = value; break;
					case 24: shb6 = value; break;
					case 25: shb7 = value; break;
					default: shb8 = value; break;
				}
			}
		}

		private static int Index(int _rgb, int _coefficient)
		{
			// Each argument is checked on its own here, so (0, 9) throws; Unity checks only the
			// combined index rgb * 9 + coefficient, so there (0, 9) reads green coefficient 0 and
			// only indexes outside 0..26 throw.
			if (_rgb < 0 || _rgb > 2 || _coefficient < 0 || _coefficient > 8)
			{
				throw new IndexOutOfRangeException("Invalid index!");
			}
			return _rgb * 9 + _coefficient;
		}
	}
}
