using UnityEngine;

public class ImageEffects {
	// Pushes the angle, in radians, and the center and radius to the distortion shader, then renders the
	// source through it.
	public static void RenderDistortion (Material material, RenderTexture source, RenderTexture destination, float angle, Vector2 center, Vector2 radius) {
		material.SetFloat ("_Angle", angle * Mathf.Deg2Rad);
		material.SetVector ("_CenterRadius", new Vector4 (center.x, center.y, radius.x, radius.y));
		Graphics.Blit (source, destination, material);
	}
}
