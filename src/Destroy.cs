/*
 * Ends an object's life after timer seconds, either at once or after an alpha fade of about one
 * second, by destroying or deactivating it. Awake caches the shared materials so that OnEnable can
 * restore them when a faded, deactivated object is enabled again, which lets the same instance be
 * reused.
 */
using UnityEngine;
using System.Collections;

public class Destroy : MonoBehaviour {
	public bool fade;
	private float _time;
	public float timer = 5;
	public bool destroy = true;
	private bool _faded;
	private Renderer[] _renderers;
	private Material[][] _materials;
	private Projector _projector;
	private Material _projectorMaterial;

	void Awake()
	{
		// Inactive children are included so that restoring covers every renderer.
		_renderers = GetComponentsInChildren<Renderer>(true);
		_materials = new Material[_renderers.Length][];
		for(int i = 0; i < _renderers.Length; i++)
			_materials[i] = _renderers[i].sharedMaterials;
		_projector = GetComponentInChildren<Projector>();
		if(_projector) _projectorMaterial = _projector.material;
	}

    public void OnEnable()
    {
        // Restoring is needed because FadeOut reads .material, which gives each renderer its own
        // material copy that keeps the lowered alpha.
        _time = timer;
        if(_faded)
        {
            _faded = false;
            for(int i = 0; i < _renderers.Length; i++)
                if(_renderers[i]) _renderers[i].sharedMaterials = _materials[i];
            if(_projector) _projector.material = _projectorMaterial;
        }
    }
    void Update()
	{
		
		_time -= Time.deltaTime;
		if(_time < 0)
		{
			// Pushes the next expiry ten seconds out so that the fade coroutine is not started
			// again every frame while it runs.
			_time = 10;
			if(fade)
				StartCoroutine(FadeOut());
			else
			if(destroy)
				Destroy(gameObject);	
			else
				gameObject.SetActive(false);	
		}

		
	}
	
	public void Fade()
	{
		StartCoroutine(FadeOut());
	}
	
	IEnumerator FadeOut()
	{
		_faded = true;
		Projector projector = gameObject.GetComponentInChildren<Projector>();
		if(projector) {
			// The copy keeps the fade from changing a material that other projectors share.
			Material newMaterial = new Material(projector.material);
			projector.material = newMaterial;
		}
		float alpha = 1;
		float startfloat = 1;
		// Alpha drops by deltaTime each frame, so the loop ends after about one second.
		while(alpha > 0)
		{
			alpha -= Time.deltaTime;
			if(renderer && renderer.material)
			{
				if(alpha < 0) alpha = 0;
				if(renderer.material.HasProperty("_Color"))
				{
					// The clamp keeps the fade from raising an alpha that is already lower than
					// the fade value.
					if(alpha > renderer.material.GetColor("_Color").a) alpha = renderer.material.GetColor("_Color").a;
					renderer.material.color = new Color(renderer.material.color.r, renderer.material.color.g, renderer.material.color.b, alpha);
				}
				else
				if(renderer.material.HasProperty("_TintColor"))
				{
					Color col = renderer.material.GetColor("_TintColor");
					if(alpha > col.a) alpha = col.a;
					renderer.material.SetColor("_TintColor", new Color(col.r, col.g, col.b, alpha));
				}
				else
				if(renderer.material.HasProperty("_BumpAmt"))
				{
					renderer.material.SetFloat("_BumpAmt", alpha * startfloat);
				}
			}
			else if(projector)
			{
				// Reached only when this object has no renderer; the projector also slides
				// backward 0.25 units per second.
				projector.transform.position -= projector.transform.forward * Time.deltaTime * 0.25f;
				if(projector.material.HasProperty("_Color"))
				{
					projector.material.color = new Color(projector.material.color.r, projector.material.color.g, projector.material.color.b, alpha);
				}
			}
			
			foreach(SkinnedMeshRenderer render in gameObject.GetComponentsInChildren<SkinnedMeshRenderer>())
			{
				foreach(Material mat in render.materials)
				{
					if(mat.HasProperty("_Color")) render.material.color = new Color(render.material.color.r, render.material.color.g, render.material.color.b, alpha);
				}
			}
			
			foreach(MeshRenderer render in gameObject.GetComponentsInChildren<MeshRenderer>())
			{
				foreach(Material mat in render.materials)
				{
					if(mat.HasProperty("_Color")) render.material.color = new Color(render.material.color.r, render.material.color.g, render.material.color.b, alpha);
				}
			}
			
			foreach(SpriteRenderer render in GetComponentsInChildren<SpriteRenderer>())
			{
				if(render.material.HasProperty("_Color")) render.material.color = new Color(1, 1, 1, alpha);
			}
			yield return null;
		}
		if(destroy)
			Destroy(gameObject);		
		else
			gameObject.SetActive(false);
	}
}
