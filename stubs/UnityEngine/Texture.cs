// Stand-in for the Unity engine (UnityEngine): textures, render targets and a plain renderer.
// Pixels are kept as the engine keeps them, row 0 at the bottom. PNG and JPG come and go through StbImageSharp.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
	public enum TextureFormat
	{
		RGBA32,
		ARGB32
	}

	public class Texture : Object
	{
		internal Color[] pixels = new Color[0];

		public int width { get; protected set; }
		public int height { get; protected set; }

		protected void Allocate(int w, int h, Color fill)
		{
			width = w;
			height = h;
			pixels = new Color[w * h];
			Array.Fill(pixels, fill);
		}
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			Allocate(width, height, Color.white);
		}

		public Color GetPixel(int x, int y)
		{
			x = Math.Clamp(x, 0, width - 1);
			y = Math.Clamp(y, 0, height - 1);
			return pixels[y * width + x];
		}

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			Color[] block = new Color[blockWidth * blockHeight];
			for (int row = 0; row < blockHeight; row++)
			{
				Array.Copy(pixels, (y + row) * width + x, block, row * blockWidth, blockWidth);
			}
			return block;
		}

		public void SetPixels(Color[] colors)
		{
			if (colors.Length != pixels.Length)
			{
				throw new UnityException("SetPixels: array size does not match the texture");
			}
			colors.CopyTo(pixels, 0);
		}

		public void Apply()
		{
		}

		public void ReadPixels(Rect source, int destX, int destY)
		{
			RenderTexture from = RenderTexture.active;
			for (int row = 0; row < (int)source.height; row++)
			{
				Array.Copy(from.pixels, ((int)source.y + row) * from.width + (int)source.x, pixels, (destY + row) * width + destX, (int)source.width);
			}
		}

		public byte[] EncodeToPNG()
		{
			byte[] data = new byte[width * height * 4];
			for (int i = 0; i < pixels.Length; i++)
			{
				int at = ((height - 1 - i / width) * width + i % width) * 4;
				Color c = pixels[i];
				data[at] = (byte)Math.Round(Math.Clamp(c.r, 0, 1) * 255);
				data[at + 1] = (byte)Math.Round(Math.Clamp(c.g, 0, 1) * 255);
				data[at + 2] = (byte)Math.Round(Math.Clamp(c.b, 0, 1) * 255);
				data[at + 3] = (byte)Math.Round(Math.Clamp(c.a, 0, 1) * 255);
			}
			using (MemoryStream stream = new MemoryStream())
			{
				new ImageWriter().WritePng(data, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
				return stream.ToArray();
			}
		}

		/// <summary>
		/// Replaces the texture with a PNG or JPG image; false, and the texture unchanged, when the bytes are no image.
		/// </summary>
		public bool LoadImage(byte[] data)
		{
			ImageResult image;
			try
			{
				image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
			}
			catch (Exception)
			{
				return false;
			}
			Allocate(image.Width, image.Height, Color.white);
			for (int i = 0; i < pixels.Length; i++)
			{
				int at = ((height - 1 - i / width) * width + i % width) * 4;
				pixels[i] = new Color(image.Data[at] / 255f, image.Data[at + 1] / 255f, image.Data[at + 2] / 255f, image.Data[at + 3] / 255f);
			}
			return true;
		}
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }

		public RenderTexture(int width, int height, int depth)
		{
			Allocate(width, height, Color.black);
		}
	}

	public class Camera : Behaviour
	{
		public float depth { get; set; }
		public Color backgroundColor = Color.black;
		public RenderTexture targetTexture { get; set; }

		/// <summary>
		/// Fills the target with the background colour, then draws the texture of each active UITexture in the
		/// camera's UI root (the camera's parent), scaled to the target's height, centred, keeping its aspect.
		/// </summary>
		public void Render()
		{
			RenderTexture target = targetTexture;
			if (target == null)
			{
				return;
			}
			Array.Fill(target.pixels, backgroundColor);
			Transform root = transform.parent ?? transform;
			foreach (UITexture widget in EngineLoop.Components<UITexture>(root.gameObject))
			{
				if (widget.mainTexture is Texture source && source.width > 0 && source.height > 0)
				{
					int drawWidth = source.width * target.height / source.height;
					int left = (target.width - drawWidth) / 2;
					for (int y = 0; y < target.height; y++)
					{
						for (int x = Math.Max(0, left); x < Math.Min(target.width, left + drawWidth); x++)
						{
							target.pixels[y * target.width + x] = source.pixels[(y * source.height / target.height) * source.width + (x - left) * source.width / drawWidth];
						}
					}
				}
			}
		}
	}
}
