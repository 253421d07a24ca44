/*
 * Shows a prefab chosen by data binding. The binding created in Start writes PrefabName. The
 * setter only marks the object dirty, and the next Update loads basePath + name from Resources,
 * parents the instance under content and replaces the previous one. OnDestroy removes the binding.
 */
using UnityEngine;


using Gravity.DataBinding;


public class PrefabInstantiateBinder : MonoBehaviour {

    public string path;
	public string basePath = "BlackHoles/";
	public Transform content;

	//prefab name
	string prefabName = null;
	public string PrefabName{
		set{ 
			// An equal name is ignored, so re-sending the current name neither reloads nor
			// replaces the model.
			if(value == prefabName)
				return;
			
			prefabName = value;
			dirty = true;
		}
		get{
			return prefabName;
		}
	}

	GameObject currentModel;
	IBinding binding = null;
	IDataContext dataContext = null;

	bool dirty = false;
	// Use this for initialization
	void Start () 
	{
		CreateBinding();
	}

	void Update()
	{
		if(!dirty)
			return;
		
		// Loading happens in Update, so several name changes within one frame cause a single load
		// of the last name.
		LoadPrefab(prefabName);

		dirty = false;
	}
	
	void OnDestroy()
	{
		BindingUtility.RemoveBinding(binding, dataContext);
	}

	void CreateBinding ()
	{
		binding = new Binding(path, this, "PrefabName");
		
		BindingUtility.AddBinding(binding, transform, out dataContext);
	}
		
	void LoadPrefab(string name){
		// The old model is destroyed even when the new prefab fails to load below, leaving content
		// empty.
		if(currentModel != null)
			GameObject.Destroy(currentModel);

        // The name is appended as is: basePath "BlackHoles/" and name "X" load "BlackHoles/X".
        GameObject prefab = Resources.Load<GameObject>(basePath + name);
        if (prefab == null)
            return;
        GameObject obj = Instantiate(prefab);
		obj.transform.SetParent(content);
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localRotation = Quaternion.identity;
		obj.transform.localScale = Vector3.one;

		// Copies content's layer onto every child, so the whole instance shares that layer.
		var transforms = obj.GetComponentsInChildren<Transform>();
		for(int i = 0; i < transforms.Length; i ++){
			transforms[i].gameObject.layer = content.gameObject.layer;
		}

		var playerItem = obj.GetComponent<PlayerItem>();
		if(playerItem != null){
			playerItem.InitPlayerPrefab(false);
		}

		currentModel = obj;
	}
}
