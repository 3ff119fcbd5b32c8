/*
 * Start sets every Animator layer above the base to full weight on the pose model. An on-screen
 * button spawns a ragdoll prefab from Resources and copies the pose model's bone transforms onto
 * it. A left-click raycast then pushes the ragdoll at the hit point.
 */
using UnityEngine;

public class Maintain_RagDoll : MonoBehaviour {
	[SerializeField]
	GameObject PoseModel;
	GameObject mRagDoll;

	void Start(){
		if(PoseModel != null){
			Animator ani = PoseModel.GetComponent<Animator>();
			if(ani != null){
				for(int i=1;i< ani.layerCount;i++){
					ani.SetLayerWeight(i,1.0f);
				}
			}
		}
	}

	void OnGUI(){
		if( GUI.Button(new Rect(10, 10, 150, 100), "產生RagDoll") ){
			CreateRagDoll();
		}
	}

	void CreateRagDoll(){
		if(mRagDoll != null){
			// Destroys the previous ragdoll first, so this button keeps at most one alive.
			Destroy( mRagDoll );
		}

		mRagDoll = Instantiate(Resources.Load("Prefabs/Role/RagDoll_Ace")) as GameObject;
		Ixvirex.CharacterRagDoll _Doll = mRagDoll.GetComponent<Ixvirex.CharacterRagDoll>();
		if(_Doll != null && PoseModel != null){
			CopyTransformsRecurse(PoseModel.transform, _Doll.gameObject.transform);
		}
	}

	void Update(){
		if(Input.GetMouseButtonUp(0)){
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			if (mRagDoll != null && Physics.Raycast(ray, out hit)){
				Ixvirex.CharacterRagDoll _Doll = mRagDoll.GetComponent<Ixvirex.CharacterRagDoll>();
				if(_Doll != null){
					_Doll.AddForce(hit.point, 2.0f);
				}
			}
		}
	}

	void CopyTransformsRecurse(Transform _src, Transform _dst){
		if(_src == null || _dst == null){
			return;
		}

		// Set Position / Rotation
		_dst.position = _src.position;
		_dst.rotation = _src.rotation;

		// Children are matched by name one level at a time, so bones with no same-named
		// counterpart in the pose model keep the prefab's pose.
		foreach(Transform child in _dst){
			Transform _c = _src.Find( child.name );
			if(_c != null){
				CopyTransformsRecurse(_c, child);
			}
		}
	}
}
