using UnityEngine;
using System.Collections.Generic;

public class SelectMaterialRandomly : MonoBehaviour {
	public List<Material> materials = new List<Material>();
	
	// Use this for initialization
	void Start () {
		// Random.Range with ints excludes the max, so any list index can be picked; an empty list
		// throws here.
		GetComponent<Projector>().material = materials[Random.Range(0,materials.Count)];
	}
	
	// Update is called once per frame
	void Update () {
	}
}
