using UnityEngine;

[AddComponentMenu("")]
[RequireComponent (typeof(Camera))]
public class ImageEffectBase : MonoBehaviour {
	public Shader shader;
	
	private Material m_Material;
	
	// Called when start
	protected virtual void Start () {
		// Disable the image effect if the shader can't
		// run on the users graphics card
		if (!SystemInfo.supportsImageEffects) {
			enabled = false;
			return;
		}
		if (!shader || !shader.isSupported)
			enabled = false;
	}
	
	protected Material material {
		get {
			if (m_Material == null) {
				m_Material = new Material (shader);
				// HideAndDontSave keeps the material out of the scene and out of automatic
				// unloading, so OnDisable must destroy it; the getter recreates it when the effect
				// is re-enabled.
				m_Material.hideFlags = HideFlags.HideAndDontSave;
			}
			return m_Material;
		}
	}
	
	protected virtual void OnDisable() {
		if(m_Material)
		    DestroyImmediate(m_Material);
	}
}
