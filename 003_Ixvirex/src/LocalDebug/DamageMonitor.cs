/*
 * Shows pooled floating damage numbers over the UI. Create builds a single monitor under Canvas3.
 * Show does nothing until Create has run, and Start caches the camera manager. ShowDamage projects
 * a world point to the screen, keeps it 48 px inside the edges and shifts it to coordinates
 * measured from the screen centre, raised by 100. A DamageHint is taken from mAvailableList, or
 * newly built, and tracked in mUsingList. When the hint's callback fires, it moves back to the
 * available list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Ixvirex;
using DG.Tweening;

namespace LocalDebug
{
	public class DamageMonitor : MonoBehaviour
	{
		private static DamageMonitor mInstance = null;

		[SerializeField]
		private GameObject m_Sample = null;
		
		private CameraControlManager mCamera;
		/// <summary>
		/// Caches each character operator by id so the status table is read only once per id.
		/// </summary>
		private Dictionary<int, CharacterOperator> mCharacterRefs = new Dictionary<int, CharacterOperator>();

		// 可用的傷害提示
		private List<DamageHint> mAvailableList = new List<DamageHint>();
		// 正在使用的傷害提示
		private List<DamageHint> mUsingList = new List<DamageHint>();

		public static void Create()
		{
			if(mInstance == null) {
				var _obj = Res.InstantiatePrefab("Prefabs/Debug/DamageMonitor", MonoSingletonBase<UIManager>.Instance.Canvas3.transform);
				mInstance = _obj.GetComponent<DamageMonitor>();
			}
		}

		public static void Show(float _damage, Vector3 _pos, emHitType _type)
		{
			if(mInstance == null) {
				return;
			}
			mInstance.ShowDamage(_damage, _pos, _type);
		}

		private void Start()
		{
			mCamera = MonoSingletonBase<CameraControlManager>.Instance;
		}

		private void OnDestroy()
		{
			mInstance = null;
		}

		private void ShowDamage(float _damage, Vector3 _pos, emHitType _hitType)
		{
			Vector3 _screenPos = mCamera.MainCam.WorldToScreenPoint(_pos);
			// Example: on a 1920x1080 screen, a projection of (2000, 540, 10) clamps x to 1872 and
			// then shifts it to 912, while y becomes 540 - 440 = 100.
			_screenPos.x = Mathf.Clamp(_screenPos.x, 48f, Screen.width - 48f);
			_screenPos.y = Mathf.Clamp(_screenPos.y, 48f, Screen.height - 48f);
			_screenPos.x -= (Screen.width >> 1);
			_screenPos.y -= ((Screen.height >> 1) - 100);

			// A negative z means the point is behind the camera. Clamping does not change z, so
			// the test still holds here.
			if(_screenPos.z < 0) {
				return;
			}


			DamageHint _hint = GetHintObject();
			mUsingList.Add(_hint);
			// Moving the hint first among its siblings draws the newest number beneath the older
			// ones.
			_hint.transform.SetAsFirstSibling();

			_hint.Callback = Event_TweenCallback;
			_hint.Open(_damage, _screenPos, _hitType);
		}

		private void ShowDamage(int _rid, float _damage, emHitType _hitType)
		{
			CharacterOperator _character;
			if(!mCharacterRefs.TryGetValue(_rid, out _character)) {
				// On a first lookup, the character comes from CharacterStatus.Table and is cached.
				// The hint is then anchored at the character's Title transform.
				_character = MonoSingletonBase<CharacterStatus>.Instance.Table[_rid].CharacterOper;
				mCharacterRefs.Add(_rid, _character);
			}
			Vector3 _screenPos = mCamera.MainCam.WorldToScreenPoint(_character.Title.position);
			_screenPos.x = Mathf.Clamp(_screenPos.x, 48f, Screen.width - 48f);
			_screenPos.y = Mathf.Clamp(_screenPos.y, 48f, Screen.height - 48f);
			_screenPos.x -= (Screen.width >> 1);
			_screenPos.y -= ((Screen.height >> 1) - 100);

			if(_screenPos.z < 0) {
				return;
			}
						
			DamageHint _hint = GetHintObject();
			mUsingList.Add(_hint);
			_hint.transform.SetAsFirstSibling();

			_hint.Callback = Event_TweenCallback;
			_hint.Open(_damage, _screenPos, _hitType);
		}

		private void Event_TweenCallback(DamageHint _hint)
		{
			// This moves the hint back to the pool. It runs from DamageHint's countdown just
			// before the hint deactivates itself.
			mUsingList.Remove(_hint);
			mAvailableList.Add(_hint);
		}

		private DamageHint GetHintObject()
		{
			if(mAvailableList.Count > 0) {
				// Reuse takes the oldest returned hint first.
				DamageHint _hint = mAvailableList[0];
				mAvailableList.RemoveAt(0);
				return _hint;
			}

			// 新創一個
			GameObject _obj = Instantiate(m_Sample) as GameObject;
			_obj.name = "DamageNumber";
			RectTransform _rect = _obj.GetComponent<RectTransform>();
			// A new hint is parented under the monitor with default scale. Open then sets its real
			// position.
			_rect.SetParent(this.transform);
			_rect.SetDefaultScale();
			_rect.localPosition = Vector3.zero;
			return _obj.GetComponent<DamageHint>();
		}
	}
}
