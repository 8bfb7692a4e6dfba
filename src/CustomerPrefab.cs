/*
 * Records a list of prefabs, each with a local position, scale and rotation, and turns them into
 * child objects of this transform. The four lists are kept index-aligned by Add.
 * InstantiateChildren creates only the entries not yet made, and Awake calls it with Unity's
 * Instantiate. Revert destroys every current child and rebuilds all entries through the create and
 * destroy callbacks the caller supplies.
 */
using UnityEngine;

using System.Collections.Generic;
using XUtility;
public class CustomerPrefab : MonoBehaviour {

	[SerializeField]
	private List<GameObject> children;
	[SerializeField]
	private List<Vector3> childrenPos;
	[SerializeField]
	private List<Vector3> childrenScale;
	[SerializeField]
	private List<Vector3> childrenRotation;

	/// <summary>
	/// True when nothing has been instantiated yet.
	/// </summary>
	public bool childrendObjsNull {
		get {
			return childrendObjs == null || childrendObjs.Count < 1;
		}
	}
	public void Clear() {
		if(children != null) children.Clear();
		if(childrenPos != null) childrenPos.Clear();
		if(childrenScale != null) childrenScale.Clear();
		if(childrenRotation != null) childrenRotation.Clear();
		if(childrendObjs != null) childrendObjs.Clear();
	}

	public delegate GameObject InstantiateFun(Object obj);

	List<GameObject> childrendObjs;
	public void Revert(InstantiateFun create,CustomerAction<Object> destroy) {
		if(create == null || children == null || destroy == null) return;
		for(int i = 0,imax = transform.childCount;i < imax; ++i) {
			// Always takes child 0, with the count read once, so it relies on destroy detaching
			// each child before the next pass.
			destroy(transform.GetChild(0).gameObject);
		}
		childrendObjs.Clear();
		InstantiateChildren(create);
	}
	public void InstantiateChildren(InstantiateFun create) {
		if(create == null || children == null) 
			return;
		if(childrendObjs == null)
			childrendObjs = new List<GameObject>();
		// Starts at the number already made, so repeated calls add only new entries. Example: with
		// three entries and two made, only index 2 is created.
		for(int i = childrendObjs.Count,imax = children.Count;i < imax; ++i) {
			GameObject go =  create(children[i]);
			if(go != null) {
				go.name = children[i].name;
				go.transform.parent = transform;
				go.transform.localPosition = childrenPos[i];
				go.transform.localScale = childrenScale[i];
				go.transform.localEulerAngles = childrenRotation[i];
			}

			// Null results are added too, so the list stays index-aligned with children.
			childrendObjs.Add(go);
		}
	}

	public void Add(GameObject go , Vector3 pos , Vector3 scale, Vector3 rotation) {
		if(children == null)  {
			children = new List<GameObject>();
		}
		children.Add(go);
		if(childrenPos == null) {
			childrenPos = new List<Vector3>();
		}
		childrenPos.Add(pos);
		if(childrenScale == null) {
			childrenScale = new List<Vector3>();
		}
		childrenScale.Add(scale);
		if(childrenRotation == null) {
			childrenRotation = new List<Vector3>();
		}
		childrenRotation.Add(rotation);
	}

	private GameObject InstantiateGameObject(Object obj) {
		if(obj == null) return null;
		// Gives null when the object is not a GameObject.
		return Instantiate(obj) as GameObject;
	}
	void Awake() {
		InstantiateChildren(InstantiateGameObject);
	}
}
