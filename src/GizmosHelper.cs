using UnityEngine;

using XUtility;
public class GizmosHelper : MonoBehaviour {
	
	public string iconName;
	
	void Start() {
		  
	}
	// Update is called once per frame
	void Update () {
		
	}

	void OnDrawGizmosSelected() {
		Gizmos.DrawIcon(transform.position,iconName);
	}
}
