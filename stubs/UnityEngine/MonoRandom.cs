// Stand-in for the seeded System.Random of the Mono runtime that Unity 4 ran the game on: Knuth's subtractive
// generator (as in Numerical Recipes' ran3) whose second index starts at 31, where .NET's starts at 21.
// A seed gives the same numbers that the game shipped with, so a level's maze is the one it always had.
namespace Mono
{
	public class Random : System.Random
	{
		const int MBIG = int.MaxValue;
		const int MSEED = 161803398;
		readonly int[] seedArray = new int[56];
		int inext;
		int inextp = 31;

		public Random(int seed)
		{
			int mj = MSEED - System.Math.Abs(seed), mk = 1;
			seedArray[55] = mj;
			for (int i = 1; i < 55; i++)
			{
				int ii = (21 * i) % 55;
				seedArray[ii] = mk;
				mk = mj - mk;
				if (mk < 0)
					mk += MBIG;
				mj = seedArray[ii];
			}
			for (int k = 1; k < 5; k++)
			{
				for (int i = 1; i < 56; i++)
				{
					seedArray[i] -= seedArray[1 + (i + 30) % 55];
					if (seedArray[i] < 0)
						seedArray[i] += MBIG;
				}
			}
		}

		protected override double Sample()
		{
			if (++inext >= 56)
				inext = 1;
			if (++inextp >= 56)
				inextp = 1;
			int value = seedArray[inext] - seedArray[inextp];
			if (value < 0)
				value += MBIG;
			seedArray[inext] = value;
			return value * (1.0 / MBIG);
		}

		public override int Next(int maxValue) { return (int)(Sample() * maxValue); }
	}
}
