using UnityEngine;

/// <summary>
/// Seeded one-dimensional gradient noise: Generate(x) is smooth in x, the same for the same seed
/// and x, and lies between min and max.
/// </summary>
public class PerlinNoise
{
	public int seed = 0;
	public float min = -1.0f;
	public float max = 1.0f;

	private float[] gradients;
	private int gradientsSeed;

	public float Generate(float x)
	{
		if (gradients == null || gradientsSeed != seed)
		{
			BuildGradients();
		}

		int i0		= Mathf.FloorToInt(x);
		float t		= x - i0;
		float n0	= gradients[i0 & 255] * t;
		float n1	= gradients[(i0 + 1) & 255] * (t - 1.0f);
		float fade	= t * t * t * (t * (t * 6.0f - 15.0f) + 10.0f);

		// n lies in -0.5..0.5, because the gradients lie in -1..1.
		float n		= n0 + (n1 - n0) * fade;

		return min + (max - min) * (n + 0.5f);
	}

	private void BuildGradients()
	{
		System.Random random	= new System.Random(seed);
		gradients				= new float[256];
		for (int i = 0; i < gradients.Length; i++)
		{
			gradients[i]	= (float)(random.NextDouble() * 2.0 - 1.0);
		}
		gradientsSeed			= seed;
	}
}
