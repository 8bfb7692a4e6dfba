using UnityEngine;

using XUtility;
public class CustomerShape : MonoBehaviour {
    [System.Serializable]
	public class RowValue {
		
		#if UNITY_EDITOR
		public string ColName;
		#endif
		public int[] Values;
		public RowValue() {}
		public RowValue(int count) {	
			Values = new int[count];
		}
	}
    [System.Serializable]
	public class Datas {
		#if UNITY_EDITOR
		public string RowName;
		#endif
		public RowValue[] rows;



		[SerializeField]
		private int mRowcount;
		[SerializeField]
		private int mColCount;
		public Datas() {}
		public Datas(int rowCount,int colCount){
			if(rowCount > 0 && colCount > 0) {
				mRowcount = rowCount;
				mColCount = colCount;
				rows = new RowValue[rowCount];
				for(int i = 0; i < rowCount; ++i) {
					rows[i] = new RowValue(colCount);
				}
			}
		}

		public int RowCount {
			get { return mRowcount; }
		}
		public int ColCount {
			get { return mColCount; }
		}

		public int this[int i,int j] {
			get {
				if(i < 0 || i >= mRowcount || j < 0 || j >= mColCount || rows == null)
					return 0;
				return rows[i].Values[j];
			}
			set {
				if(i < 0 || i >= mRowcount || j < 0 || j >= mColCount || rows == null)
					return;
				rows[i].Values[j] = value;
			}
		}

		public int Get(int row,int col) {
			if(rows == null ||row < 0 || row >= mRowcount|| col < 0 || col >= mColCount) return 0;
			return rows[row].Values[col];
		}
	}
	[HideInInspector]
	public Datas Data;
	[SerializeField]
	private float coinWidth = 0.12f;
	[SerializeField]
	private float coinHight = 0.12f;

	void Start() {
		if(Data == null) 
			return;
		GameObject [] prefabs = new GameObject[] { ResourceWraper.Load<GameObject>("coin"), ResourceWraper.Load<GameObject>("HongHun"), ResourceWraper.Load<GameObject>("LanHun")};
		for(int row = 0; row < Data.RowCount; ++row) {
			for(int col = 0; col < Data.ColCount; ++col) {
				if(Data.Get(row,col) != 0) {
					GameObject go,prefab;
					if((prefab = prefabs[Data.Get(row,col) - 1]) != null) {
						go = Instantiate(prefab) as GameObject;
						go.transform.parent = transform;
						go.transform.position = transform.position + new Vector3(col * coinWidth,- row * coinHight);
					}
				}
			}
		}
	}
	void OnDrawGizmosSelected() {
		if(Data == null) 
			return;
		for(int row = 0; row < Data.RowCount; ++row) {
			for(int col = 0; col < Data.ColCount; ++col) {
				if(Data.Get(row,col) != 0)
					Gizmos.DrawIcon(transform.position + new Vector3(col * coinWidth,- row * coinHight),"jinbi__00003.png");
			}
		}
	}
}
