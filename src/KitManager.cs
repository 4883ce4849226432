using UnityEngine;

/// <summary>
/// Makes kit textures from a team's colours: the shirt (with its pattern) on the top half, then
/// the shorts, then the socks at the bottom.
/// </summary>
public static class KitManager
{
	/// <summary>
	/// Values are the pattern indices stored with the teams.
	/// </summary>
	public enum KIT_PATTERN
	{
		PLAIN = 0,
		STRIPES = 1,
		HOOPS = 2,
		HALVES = 3
	}

	const int FRONT_END_SIZE = 64;
	const int MATCH_SIZE = 32;
	const int PATTERN_BANDS = 8;

	/// <summary>
	/// frontEnd gives the larger menu texture; mipmaps is the texture's option. readable keeps the
	/// pixels for later edits (the engine stand-in's textures always keep them).
	/// </summary>
	public static Texture2D LoadKit(bool frontEnd, bool mipmaps, bool readable, Color shirt, Color shirtSecond, Color shorts, Color socks, KIT_PATTERN pattern)
	{
		int size = frontEnd ? FRONT_END_SIZE : MATCH_SIZE;
		Texture2D kit = new Texture2D(size, size, TextureFormat.RGBA32, mipmaps);
		kit.name = "Kit_" + pattern;
		int band = size / PATTERN_BANDS;
		for (int y = 0; y < size; y++)
		{
			for (int x = 0; x < size; x++)
			{
				Color colour;
				if (y < size / 4)
				{
					colour = socks;
				}
				else if (y < size / 2)
				{
					colour = shorts;
				}
				else
				{
					colour = IsSecondColour(pattern, x, y, band, size) ? shirtSecond : shirt;
				}
				kit.SetPixel(x, y, colour);
			}
		}
		kit.Apply();
		return kit;
	}

	private static bool IsSecondColour(KIT_PATTERN pattern, int x, int y, int band, int size)
	{
		switch (pattern)
		{
			case KIT_PATTERN.STRIPES: return (x / band) % 2 == 1;
			case KIT_PATTERN.HOOPS: return (y / band) % 2 == 1;
			case KIT_PATTERN.HALVES: return x >= size / 2;
			default: return false;
		}
	}
}
