/*
 * Static helpers for the visual layer. They turn Unity transforms into position records, map
 * between grid cells and world points on a map centred at the origin, format a count of seconds as
 * a short clock string, and draw coloured GUI lines using a per-colour texture cache.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Framework.GameCore.Data;
using Games.Tdp.Data.Static;

namespace GameVis.Tdp
{
	public static class VisUtils
	{
		public static RealPositionData GetRealPositionData(Vector3 position, Quaternion rotation)
		{
			return new RealPositionData
			{
				x = position.x,
				y = position.y,
				z = position.z,
				rotX = rotation.eulerAngles.x,
				rotY = rotation.eulerAngles.y,
				rotZ = rotation.eulerAngles.z
			};
		}

		public static Vector3 PointToVector3(float x, float z, int mapWidth, int mapLength)
		{
			// Cell centres sit at half-unit offsets. For example, cell (0,0) on a 10×20 map
			// becomes (-4.5, 0, -9.5).
			return new Vector3(0.5F + x - mapWidth * 0.5f, 0, 0.5f + z - mapLength * 0.5f);
		}

		public static CellPoint Vector3ToPoint(Vector3 vecPoint, int mapWidth, int mapLength)
		{
			// This is the inverse of PointToVector3. Math.Round rounds halves to even, so a point
			// exactly on a cell border goes to the even index.
			return new CellPoint((int)Math.Round(vecPoint.x + mapWidth * 0.5f - 0.5f), (int)Math.Round(vecPoint.z + mapLength * 0.5f - 0.5f));
		}

		public static string FormatTime(int totalSeconds)
		{
			TimeSpan span = TimeSpan.FromSeconds(totalSeconds);
			int totalDays = (int)Math.Floor(span.TotalDays);
			int hours = (int)Math.Floor((double)span.Hours);
			int minutes = (int)Math.Floor((double)span.Minutes);
			int seconds = (int)Math.Floor((double)span.Seconds);
  			string result = string.Empty;

			// Only the two largest units are shown. For example, 90061 gives "1:01" (days:hours),
			// 3725 gives "1:02", 125 gives "02:05" and 7 gives "00:07".
			if(totalSeconds == 0)
			{
				//We don't to show time if value is zero
				return "0";
			}
			else if(totalDays > 0)
				result = string.Format("{0}:{1}", totalDays, hours.ToString("00"));
			else if(hours > 0)
				result = string.Format("{0}:{1}", hours, minutes.ToString("00"));
			else if(minutes > 0)
				result = string.Format("{0}:{1}", minutes.ToString("00"), seconds.ToString("00"));
			else
				result = "00:" + seconds.ToString("00");
			
			return result;
		}

		private static Dictionary<Color, Texture2D> _lineTextures = new Dictionary<Color, Texture2D>();
		public static void DrawLineGUI(Vector2 start, Vector2 end, int width, Color color)
		{
			//calc rotation angle and len length
			Vector2 sub = end - start;
			// 57.29578 converts radians to degrees. Atan covers only -90 to 90 degrees, so 180 is
			// added for leftward lines.
			float rotation = 57.29578f * Mathf.Atan(sub.y / sub.x);
			if(sub.x < 0)
				rotation += 180;
			int halfWidth = (int)Mathf.Ceil(width/2); 

			// The GUI matrix is rotated around the start point, the line is drawn as a horizontal
			// rect of length |sub|, and the matrix is then rotated back so later GUI calls are
			// unaffected.
			GUIUtility.RotateAroundPivot(rotation, start);
			GUI.DrawTexture(new Rect(start.x, start.y - halfWidth, sub.magnitude, width), GetLineTexture(color));
			GUIUtility.RotateAroundPivot(-rotation, start);
		}

		/// <summary>
		/// A 1×1 texture is created the first time a colour is used and reused for every later line
		/// of that colour.
		/// </summary>
		private static Texture2D GetLineTexture(Color color)
		{
			if(!_lineTextures.ContainsKey(color))
			{
				Texture2D texture = new Texture2D(1, 1);
				texture.SetPixel(0,0,color);
				texture.wrapMode = TextureWrapMode.Repeat;
				texture.Apply();
				_lineTextures.Add(color, texture);
			}

			return _lineTextures[color];
		}
    }
}
