/*
 * Turns atlas sprite data into Unity sprites, and rewrites UI vertex UVs for rotated or flipped
 * atlas regions. CreateSprite gets the texture, rect and pivot from CreateSpriteTexture, works out
 * the border and calls Sprite.Create. PopulateMesh copies a VertexHelper's vertices into a list,
 * lets ModifyVertexBuffer rewrite their UVs, then writes them back by index. The invisible helpers
 * make fully transparent textures and sprites that are hidden and not saved.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BelmeZa
{

internal class ImageIglooUtils
{

	public static Sprite CreateSprite( SpriteData aSpriteData, Texture2D aTexture, float aPixelPerUnit, bool aHorizontalFlip = false, bool aVerticalFlip = false )
	{
		// Returns null if either input is missing; Unity's bool operator also treats a destroyed
		// texture as missing.
		if ( aSpriteData.IsNullExt() || !aTexture ) return null;

		Rect rect;
		Vector2 pivot;
		var spriteTexture = CreateSpriteTexture( aSpriteData, aTexture, out rect, out pivot );

		Vector4 border;
		// Flips mirror the border: a horizontal flip swaps left and right, and a vertical flip
		// swaps top and bottom. For example, left 4 and right 10 become left 10 and right 4. The
		// vector is built as left, bottom, right, top.
		if ( aSpriteData.HasBorder && ( aHorizontalFlip || aVerticalFlip ) )
		{
			var borderL = aSpriteData.m_BorderLeft;
			var borderR = aSpriteData.m_BorderRight;
			var borderT = aSpriteData.m_BorderTop;
			var borderB = aSpriteData.m_BorderBottom;
			if ( aHorizontalFlip ) IglooHelper.Swap( ref borderL, ref borderR );
			if ( aVerticalFlip ) IglooHelper.Swap( ref borderT, ref borderB );
			border = new Vector4( borderL, borderB, borderR, borderT );
		}
		else
		{
			border = aSpriteData.Border;
		}

		// For a rotated region the border shifts one place, each component taking the next one's
		// value, so (L, B, R, T) becomes (B, R, T, L).
		if ( aSpriteData.m_IsRotated )
		{
			var tmp = border.x;
			border.x = border.y;
			border.y = border.z;
			border.z = border.w;
			border.w = tmp;
		}
		var sprite = Sprite.Create( spriteTexture, rect, pivot, aPixelPerUnit, 0, SpriteMeshType.Tight, border );
		if ( sprite != null ) sprite.name = string.Format( "{0} (from Atlas)", aSpriteData.m_Name );
		return sprite;
	}

	public static Sprite CreateSprite( SpriteData aSpriteData, Texture2D aTexture, float aPixelPerUnit, Vector2 aPivotOverride )
	{
		if ( aSpriteData.IsNullExt() || !aTexture ) return null;

		Rect rect;
		Vector2 pivot;
		var spriteTexture = CreateSpriteTexture( aSpriteData, aTexture, out rect, out pivot );

		var border = aSpriteData.Border;

		if ( aSpriteData.m_IsRotated )
		{
			var tmp = border.x;
			border.x = border.y;
			border.y = border.z;
			border.z = border.w;
			border.w = tmp;
		}

		var sprite = Sprite.Create( spriteTexture, rect, aPivotOverride, aPixelPerUnit, 0, SpriteMeshType.Tight, border );
		// As in the flip overload, the name is set only on success; the border is never swapped for
		// flips.
		if ( sprite != null ) sprite.name = string.Format("{0} (from Atlas)", aSpriteData.m_Name);
		return sprite;
	}

	public static Texture2D CreateSpriteTexture( SpriteData aSpriteData, Texture2D aSourceTexture, out Rect aRect, out Vector2 aPivot )
	{
		Texture2D spriteTexture;
		// Without padding, the atlas texture is used directly with the sprite's UV rect. With
		// padding, a new ARGB32 texture of the total size is filled: points inside the UV rect,
		// shifted by the left and top padding, copy atlas pixels, and all other points stay
		// transparent.
		if ( !aSpriteData.HasPadding )
		{
			spriteTexture = aSourceTexture;
			aRect = aSpriteData.UVRect;
		}
		else
		{
			spriteTexture = new Texture2D( aSpriteData.TotalWidth, aSpriteData.TotalHeight, TextureFormat.ARGB32, false );
			var pixels32 = new Color32[aSpriteData.TotalWidth * aSpriteData.TotalHeight];
			var uvRect = new Rect( aSpriteData.m_PaddingLeft, aSpriteData.m_PaddingTop, aSpriteData.m_UVWidth, aSpriteData.m_UVHeight );
			for ( var x = 0; x < aSpriteData.TotalWidth; x++ )
			{
				for ( var y = 0; y < aSpriteData.TotalHeight; y++ )
				{
					if ( uvRect.Contains( new Vector2( x, y ) ) )
					{
						// Example: with padding left 2 and top 1 and a UV origin of (10, 20),
						// target pixel (3, 2) reads atlas pixel (11, 21).
						pixels32[y * aSpriteData.TotalWidth + x] = aSourceTexture.GetPixel(
							aSpriteData.m_UVPosX + ( x - aSpriteData.m_PaddingLeft ),
							aSpriteData.m_UVPosY + ( y - aSpriteData.m_PaddingTop ) );
					}
					else
					{
						pixels32[y * aSpriteData.TotalWidth + x] = new Color32( 0, 0, 0, 0 );
					}
				}
			}
			spriteTexture.SetPixels32( pixels32 );
			spriteTexture.Apply();
			aRect = new Rect( 0, 0, spriteTexture.width, spriteTexture.height );
		}
		aPivot = new Vector2( aSpriteData.m_PivotX, aSpriteData.m_PivotY );

		return spriteTexture;
	}

	public static Texture2D CreateInvisibleTexture( int aWidth, int aHeight )
	{
		var tex = new Texture2D(aWidth, aHeight);
		tex.hideFlags = HideFlags.HideAndDontSave;
		var pixels = tex.GetPixels32();
		var c = new Color32( 0, 0, 0, 0 );
		for ( var i = 0; i < pixels.Length; i++ ) pixels[i] = c;
		tex.SetPixels32( pixels );
		// The second argument set to true frees the CPU copy after upload, so the pixels cannot be
		// read back afterwards.
		tex.Apply( false, true );
		return tex;
	}

	public static Sprite CreateInvisibleSprite( int aWidth, int aHeight )
	{
		var tex = CreateInvisibleTexture(aWidth, aHeight);
		var sprite = Sprite.Create(tex, new Rect(0f, 0f, aWidth, aHeight), new Vector2(0.5f, 0.5f));
		sprite.hideFlags = HideFlags.HideAndDontSave;
		sprite.name = "InvisibleSprite (iGloo)";
		return sprite;
	}

	internal static void ModifyVertexBuffer( ICollection<UIVertex> aVbo, SpriteData aSpriteData, Texture2D aAtlasTexture, bool aHorizontalFlip, bool aVerticalFlip )
	{
		if ( aAtlasTexture.IsNullExt() ) return;
		if ( aSpriteData.IsNullExt() ) return;

		// Pixel values become 0–1 coordinates by dividing by the atlas size; for example, x 128 in
		// a 512-wide atlas becomes 0.25.
		var uvRect = aSpriteData.UVRect;
		uvRect.x /= aAtlasTexture.width;
		uvRect.y /= aAtlasTexture.height;
		uvRect.width /= aAtlasTexture.width;
		uvRect.height /= aAtlasTexture.height;

		var uvCenter = uvRect.center;
		// rw and rh scale a quarter turn about the rect centre so the region's width maps onto its
		// height. For a 0.2 by 0.1 region, rw is 2 and rh is 0.5, so the offset (0.1, 0) becomes
		// (0, -0.05).
		var rw = uvRect.width / uvRect.height;
		var rh = uvRect.height / uvRect.width;
		var verts = new List<UIVertex>( aVbo );
		aVbo.Clear();
		System.Func<Vector2, Vector2> pRotate = aP =>
		{
			aP.x -= uvCenter.x;
			aP.y -= uvCenter.y;
			var newX = aP.y * rw;
			var newY = -aP.x * rh;
			aP.x = newX + uvCenter.x;
			aP.y = newY + uvCenter.y;
			return aP;
		};

		for ( var i = 0; i < verts.Count; i++ )
		{
			// Only position, colour, normal, tangent, uv0 and uv1 are carried over; all other
			// fields keep the values from UIVertex.simpleVert.
			var vert = UIVertex.simpleVert;
			vert.position = verts[i].position;
			vert.color = verts[i].color;
			vert.normal = verts[i].normal;
			vert.tangent = verts[i].tangent;

			var tempUV0 = verts[i].uv0;
			var tempUV1 = verts[i].uv1;
			if ( aSpriteData.m_IsRotated )
			{
				tempUV0 = pRotate( tempUV0 );
				tempUV1 = pRotate( tempUV1 );
			}

			// Mirroring reflects a coordinate about the centre, so u becomes 2c minus u. On a
			// rotated region the axes are swapped, so a horizontal flip mirrors y and a vertical
			// flip mirrors x.
			if ( aHorizontalFlip )
			{
                if ( aSpriteData.m_IsRotated )
                {
                    tempUV0.y += 2f * (uvCenter.y - tempUV0.y);
                    tempUV1.y += 2f * (uvCenter.y - tempUV1.y);
                }
                else
                {
				    tempUV0.x += 2f * (uvCenter.x - tempUV0.x);
				    tempUV1.x += 2f * (uvCenter.x - tempUV1.x);
                }
			}

			if ( aVerticalFlip )
			{
                if ( aSpriteData.m_IsRotated )
                {
                    tempUV0.x += 2f * (uvCenter.x - tempUV0.x);
                    tempUV1.x += 2f * (uvCenter.x - tempUV1.x);
                }
                else
                {
				    tempUV0.y += 2f * (uvCenter.y - tempUV0.y);
				    tempUV1.y += 2f * (uvCenter.y - tempUV1.y);
                }
			}

			vert.uv0 = tempUV0;
			vert.uv1 = tempUV1;

			aVbo.Add( vert );
		}
	}

	internal static void PopulateMesh( VertexHelper aVertexHelper, SpriteData aSpriteData, Texture2D aAtlasTexture, bool aHorizontalFlip, bool aVerticalFlip )
	{
		// If the sprite data is null, ModifyVertexBuffer returns before clearing the list, so the
		// vertices are written back unchanged.
		if ( ( aHorizontalFlip || aVerticalFlip || aSpriteData == null || aSpriteData.m_IsRotated ) )
		{
			var vertList = new List<UIVertex>();
			for ( var i = 0; i < aVertexHelper.currentVertCount; i++ )
			{
				var vert = UIVertex.simpleVert;
				aVertexHelper.PopulateUIVertex(ref vert, i);
				vertList.Add(vert);
			}

			ModifyVertexBuffer( vertList, aSpriteData, aAtlasTexture, aHorizontalFlip, aVerticalFlip );

			for ( var i=0; i < aVertexHelper.currentVertCount; i++ )
			{
				aVertexHelper.SetUIVertex(vertList[i], i);
			}
		}
	}

}

}
