/*
 * Runs a level built from two screens that leapfrog: when the player crosses another texture
 * width, the screen left behind moves two widths ahead and is refilled. Refills come from the
 * scene's configured layouts and random dynamic blocks, from the shared InfiniteScene, or as coin
 * rows while hidden. Awake reads the current scene record and sets the mode and length. Start sets
 * up each screen's items, and LateUpdate triggers the extension.
 */
using UnityEngine;
using System.Collections.Generic;
using XDB;

public class SceneManager : MonoBehaviour
{
	
		public SceneMode Mode;
	
		public Transform Player;
	
		public Transform[] Screens;
	
		private static SceneManager instance;
	
		private Vector2 textureSize;
	
		private List<DynamicBlockRandom> dynamicBlock;
	
		private float runTime;
	
		public static SceneManager Instance {
				get { return instance; }
		}
	
		/// <summary>
		/// Turns screen counts into level length.
		/// </summary>
		public static float ToScreenNum {
				get { return 3.75f; }			//15/4
		}

		public int MonsterId = 1;
		private int extendSceneGroup = 0;

		private Vector3 oldPosOfPlayer;
		/// <summary>
		/// Starts at 1, so the first extension happens once the player passes one texture width
		/// plus one unit.
		/// </summary>
		private int currentTextureIndex = 1;
		private int oldTextureIndex;

		private int oldExtendSceneGroup;
		
		private bool infinite = false;
		public bool Infinite {
				get {
						return infinite;
				}
		}

		/// <summary>
		/// Keeps last frame's crossing test, so a screen is extended only on the frame the boundary
		/// is first passed.
		/// </summary>
		private bool overTextureSize = false;
	
		[SerializeField]
		private
		Vector2 size = new Vector2 (-1f, 2f);
		public Vector2 Size {
				get {
						return size;
				}
		}

		private bool isHidden = false;

		public bool IsHidden {
				get {
						return isHidden;
				}
		}
	
		private SceneItemsManager[] items;
		private int[][] itemsConfig;
		private int[] itemsConfigIndex;
	
		[SerializeField]
		private Transform[] anchor;

		[SerializeField]
		private Vector2 VerticalPadding = new Vector2 (0.1f, 0.1f);
	
		Vector3 startPos;
		GameObject[] coinPrefab;
		GameObject coinRoot;
		/// <summary>
		/// Screen positions saved on entering the hidden scene and put back on leaving.
		/// </summary>
		private Vector3[] oldPosOfScene = new Vector3[2];

	

		/// <summary>
		/// Lays two rows of 15 coins, 0.2 apart vertically, across the given screen. Every coin
		/// uses one prefab picked at random from three and sits under one root, which is destroyed
		/// on leaving the hidden scene.
		/// </summary>
		private void SpawnCoin (int index)
		{
				if (coinRoot == null) {
						coinRoot = new GameObject ();
						if (items != null) {
								// The root copies the first screen's or anchor's world scale, so
								// coins match the scenery.
								coinRoot.transform.localScale = items [0].transform.lossyScale;
						} else {
								coinRoot.transform.localScale = anchor [0].transform.lossyScale;
						}
				}
				if (coinPrefab == null) {
						coinPrefab = new GameObject[3];
						coinPrefab [0] = XUtility.ResourceWraper.Load<GameObject> ("coin");
						coinPrefab [1] = XUtility.ResourceWraper.Load<GameObject> ("LanHun");
						coinPrefab [2] = XUtility.ResourceWraper.Load<GameObject> ("HongHun");
				}
		
				Vector3 beginPos = Screens [index].position;
				// Screen 1's rows sit 0.5 above screen 0's.
				beginPos.y += index * 0.5f;
				int coinsPerRow = 15;
				GameObject prefab = coinPrefab [Random.Range (0, 3)];
				GameObject go;
				// A texture width of 30 gives 2 units between coins.
				float deltaX = ScreenSetting.Instance.TextureSize.x / coinsPerRow;
				for (int i = 0; i < coinsPerRow; i++) {
						go = Instantiate (prefab, beginPos + new Vector3 (deltaX * i, 0, 0), Quaternion.identity) as GameObject;
						go.transform.parent = coinRoot.transform;
						
						go = Instantiate (prefab, beginPos + new Vector3 (deltaX * i, 0.2f, 0), Quaternion.identity) as GameObject;
						go.transform.parent = coinRoot.transform;
				}
		}
	
		/// <summary>
		/// Refills the screen that was just moved. Infinite or item-less scenes defer to
		/// InfiniteScene, using elapsed runTime, and add coins. Configured scenes advance that
		/// screen's layout index, roll each dynamic block and pass the next layout to the screen.
		/// </summary>
		private void SpawnItem ()
		{
				if (infinite || items == null) {
						if (InfiniteScene.Instance == null) {
								return;
						}
						InfiniteScene.Instance.SpawnByTime (anchor [extendSceneGroup], ref startPos, ScreenSetting.Instance.TextureSize.x, runTime);
						InfiniteScene.Instance.SpawnCoin (anchor [extendSceneGroup], anchor [extendSceneGroup].transform.position, 3, new int[]{Random.Range (0, 2)});
				} else {
						itemsConfigIndex [extendSceneGroup]++;
						float roll = 0;
						DynamicItem dynamicBlockItem = null;
						GameObject blockGo;
						bool canSpawnNext = true;
						for (int i = 0; i < dynamicBlock.Count; i++) {
								// The integer overload yields 0 to 9999, so a chance of 2500
								// spawns a block about a quarter of the time.
								roll = Random.Range (0, 10000);
								if (roll < dynamicBlock [i].SceneChaces [itemsConfigIndex [extendSceneGroup]]) {
										
										blockGo = Instantiate (XUtility.ResourceWraper.Load<GameObject> ("DynamicBlock/" + dynamicBlock [i].BlockType)) as GameObject;
										dynamicBlockItem = blockGo.GetComponent<DynamicItem> ();
										dynamicBlockItem.Pos = items [extendSceneGroup].transform.position;
										if (dynamicBlockItem.Direction == DynamicItem.MoveDirection.Vertical) {
												// A vertical block replaces the next configured
												// layout with int.MaxValue.
												canSpawnNext = false;
										}
								}
						}
			
						if (items != null && items [extendSceneGroup] != null) {
								//最后一个动态场景不生成
								if(itemsConfig[extendSceneGroup] != null){
									// int.MaxValue also goes in once the index passes the end of
									// the layout array.
									items [extendSceneGroup].Next ((canSpawnNext && itemsConfigIndex [extendSceneGroup] < itemsConfig [extendSceneGroup].Length) ? itemsConfig [extendSceneGroup] [itemsConfigIndex [extendSceneGroup]] : int.MaxValue);
								}else{
										items [extendSceneGroup].Next ();
								}
						}
				}
		}
	
		/// <summary>
		/// Moves the current screen forward by two texture widths in pixel units, refills it, then
		/// flips extendSceneGroup between 0 and 1.
		/// </summary>
		public void extendScene ()
		{
				if (Screens == null) {
						return;
				}
				Vector3 pos = Screens [extendSceneGroup].localPosition;
				pos.x += ScreenSetting.Instance.TextureSizePixel.x * 2;
				Screens [extendSceneGroup].localPosition = pos;
				if (!isHidden) {
						SpawnItem ();
				} else {
						SpawnCoin (extendSceneGroup);
				}
		
				extendSceneGroup++;
				extendSceneGroup %= 2;
		}
	
		public void SetMode (SceneMode mode, int sceneNum)
		{
				this.Mode = mode;
				// sceneNum 8 sets a length of 30.
				size.x = sceneNum * ToScreenNum;
		}

		public void EnterHiddenScene (bool value)
		{
				isHidden = value;
				
				GameObject go = XUtility.ResourceWraper.LoadEffect ("Effects/Scene/Effect_Scene_ZhuanChang");
				go.transform.parent = ScreenSetting.Instance.MainCamera.transform;
				go.transform.localPosition = new Vector3 (0, 0, 1.5f);
				if (go != null) {
						GameObject.Destroy (go, 3);
				}
		
				
				// Entering saves both screens, the player position, texture index and screen
				// group, then hides the items and lays coins on both screens. Leaving restores all
				// of them.
				if (isHidden) {
						if (items != null) {
								for (int i = 0; i < 2; i++) {
										oldPosOfScene [i] = items [i].transform.position;
										items [i].SetActiveAll (!value);
								}
						} else {
								for (int i = 0; i < 2; i++) {
										oldPosOfScene [i] = anchor [i].transform.position;
								}
						}
						oldPosOfPlayer = Player.position;
						oldTextureIndex = currentTextureIndex;
						oldExtendSceneGroup = extendSceneGroup;

						SpawnCoin (extendSceneGroup);
						SpawnCoin ((extendSceneGroup + 1) % 2);
				} else {
						if (items != null) {
								for (int i = 0; i < 2; i++) {
										items [i].transform.position = oldPosOfScene [i];
										items [i].SetActiveAll (!value);
								}
						} else {
								for (int i = 0; i < 2; i++) {
										anchor [i].transform.position = oldPosOfScene [i];
								}
						}
						// Only x and z come back; the player keeps the current height.
						oldPosOfPlayer.y = Player.position.y;
						Player.position = oldPosOfPlayer;
						currentTextureIndex = oldTextureIndex;
						extendSceneGroup = oldExtendSceneGroup;

						if (coinRoot != null) {
								Destroy (coinRoot);
						}
				}
		}

		void Awake ()
		{	
				GameSettings.VerticalPadding = VerticalPadding;
				instance = this;

				// Awake runs before Start, so the record and block list are ready when Start
				// builds the items.
				sceneVO = DBFacade.Instance.SceneDB.Get (XUtility.SceneWraper.CurrentIndex);
				if (sceneVO != null) {
						MonsterId = sceneVO.MonsterId;
				}
				//场景配置
				if (Screens != null) {
						// PassTime picks the mode: -1 is Infinite, or Turning with a length when
						// the infinite scene is a DistanceScene; -2 is Chase; -3 is Massacre; any
						// other value is ScrollForward.
						if (sceneVO.PassTime == -1) {
								//无限场景
								infinite = true;
								size.x = -1;
								Mode = SceneMode.Infinite;
								if (InfiniteScene.Instance as DistanceScene != null) {
										Mode = SceneMode.Turning;	//别扭 
										size.x = (InfiniteScene.Instance as DistanceScene).RunDis * ToScreenNum;
								}
								
						} else if (sceneVO.PassTime == -2) {
								//Boss场景
								infinite = false;
								size.x = -1;
								Mode = SceneMode.Chase;
						} else if (sceneVO.PassTime == -3) {
								//屠场
								infinite = false;
								Mode = SceneMode.Massacre;
						} else {
								//有限场景
								Mode = SceneMode.ScrollForward;
								infinite = false;
				
								dynamicBlock = new List<DynamicBlockRandom> ();
								if (sceneVO != null && sceneVO.SceneInfos != null) {
										int i = 0;
										// Counts layout ids up to the first -1 or the array end;
										// {3,5,7,-1} gives 3, hence a length of 11.25. A single
										// screen leaves size.x unchanged.
										while (sceneVO.SceneInfos [i] != -1) {
												i++;
												if (i == sceneVO.SceneInfos.Length) {
														break;
												}
										}
										if (i > 1) {
												size.x = i * ToScreenNum;
										}
										
						
										
										
										int[] dynamicBlockIds = sceneVO.DynamicBlockIds;
										if (dynamicBlockIds != null) {
												DynamicBlockRandom blockConfig;
												for (int i2 = 0; i2 < dynamicBlockIds.Length; i2++) {
														// A -1 id or a missing record ends the loading, so
														// later ids are dropped.
														if (dynamicBlockIds [i2] == -1) {
																break;
														}
														
														blockConfig = DBFacade.Instance.DynamicBlockRandomDB.Get (dynamicBlockIds [i2]);
														if (blockConfig == null) {
																break;
														}
														this.dynamicBlock.Add (blockConfig);
												}
										}
								}
				
						}
				}
		}


		/// <summary>
		/// Record for the current scene index; Start skips item setup when it is null.
		/// </summary>
		XDB.Scene sceneVO;
		void Start ()
		{		
				runTime = 0;
				textureSize = ScreenSetting.Instance.TextureSize;
				if (Screens != null && sceneVO != null) {
						items = new SceneItemsManager[Screens.Length];
						this.itemsConfigIndex = new int[items.Length];
						this.itemsConfig = new int[items.Length][];
						if (anchor.Length > 1 && anchor [0] != null) {
								// startPos goes by ref to InfiniteScene, which may move it along
								// between calls.
								startPos = anchor [1].position;
						}
						int i = 0, len = items.Length;
						for (; i < len; i++) {
		
								items [i] = Screens [i].GetComponent<SceneItemsManager> ();
								itemsConfigIndex [i] = 0;
								if (sceneVO != null) {
										if (sceneVO.PassTime < 0) {
												// Screen 0 is not prefilled here.
												if (InfiniteScene.Instance != null && i != 0) {
														InfiniteScene.Instance.SpawnByTime (anchor [i], ref startPos, ScreenSetting.Instance.TextureSize.x, 0);
												}
										} else {
												itemsConfig [i] = sceneVO.SceneInfos;
												items [i].Next (itemsConfig [i] [0]);
										}
								} else {
										items [i].Next ();
								}
						}
						if (sceneVO.PassTime < 0) {
								// Dropping items sends later refills down the InfiniteScene
								// branch.
								items = null;
						}
				}
		}
	
		void LateUpdate ()
		{		
				// Elapsed time that SpawnByTime receives.
				runTime += Time.deltaTime;
				if (Player != null) {
						// With texture width 20 and index 1 the boundary is 21; after an extension
						// the index is 2 and the boundary is 41.
						bool over = Player.position.x >= textureSize.x * currentTextureIndex + 1;
						if (!overTextureSize) {
								if (over) {
										extendScene ();
										currentTextureIndex++;
								}
						}
						overTextureSize = over;
				}
		}
	
}
