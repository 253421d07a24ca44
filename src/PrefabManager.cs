/*
 * Scene singleton that indexes the prefabs array by GameObject name into prefabDic in Start.
 * Lookups through prefabDic are only possible after Start.
 */
using UnityEngine;
using System.Collections.Generic;


public class PrefabManager : MonoBehaviour {
	
	public GameObject[] prefabs;
	
	//按名称存储预制体
	internal Dictionary<string, GameObject> prefabDic;
	
	//实例变量
	private static PrefabManager instance = null;
	
	//实例属性，用于返回实例变量值
	public static PrefabManager Instance {
		get {
			if (!instance)
			{
				//提示目前场景没有场景控制器
				instance = FindObjectOfType(typeof(PrefabManager)) as PrefabManager;
				//如果场景控制器为空，提示没找到场景控制器
				if (!instance)
					Debug.Log("Can not find PrefabManager instance");       
			}
			//返回实例
			return instance;
		}
	}
	
	
	void Awake()
	{
		instance = this;        
	}
	
	// Use this for initialization
	void Start () {
		// Dictionary.Add throws on a repeated key, so every prefab in the array needs a distinct
		// name.
		prefabDic = new Dictionary<string, GameObject>();
		
		foreach(GameObject prefab in prefabs)
			prefabDic.Add(prefab.name, prefab);
	}
	//置空
	void OnDisable()
	{
		instance = null;
	}
}
