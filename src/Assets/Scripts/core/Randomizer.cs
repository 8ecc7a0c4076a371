/// <summary>
/// Random numbers, both bounds taken in
/// </summary>
public static class Randomizer
{
	public static int Int(int min, int max)
	{
		return UnityEngine.Random.Range(min, max + 1);
	}

	public static float Float(float min, float max)
	{
		return UnityEngine.Random.Range(min, max);
	}
}
