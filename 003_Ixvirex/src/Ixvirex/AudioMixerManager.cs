/*
 * Sets up one audio manager object under Undead.Root that loads the "MainAudio" mixer, seeds its
 * volume parameters and adds two AudioSources, one for looping music and one for one-shot sounds.
 * Positional effects go through PlaySound, which takes a clip from a loaded asset bundle and hands
 * it to a pooled SoundPlayUnit from SpawnManager. Music clips are loaded from a bundle or from Res
 * and played looping on the music source. Gameplay event handlers are hooked in Start and unhooked
 * in OnDestroy; they pick clip names and play them at role positions.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace Ixvirex
{
	public sealed class AudioMixerManager : MonoBehaviour
	{
		/// <summary>
		/// Set on the first Init call and never cleared in this class, so later calls return at
		/// once, even after the instance has been destroyed.
		/// </summary>
		private static bool Inited = false;

		public const string SoundMixer = "sound";
		public const string MusicMixer = "music";
		public const string VoiceMixer = "voice";
		
		public static AudioMixerManager Instance { get; private set; }

		public static bool IsExists
		{
			get
			{
				return Instance != null;
			}
		}

		/// <summary>
		/// Must run before Instance is used. Init_Internal runs before Instance is assigned, so
		/// Instance is only set once the mixer is loaded and configured. An Instance that is
		/// already set is logged but still replaced.
		/// </summary>
		public static void Init( )
		{
			if( Inited ) return;

			if( Instance != null )
				DebugHelper.LogError("AudioMixerManager's Instance != null!!!");

			Inited = true;

			var gm = new GameObject("AudioMixerManager");
			gm.transform.parent = Undead.Root.transform;
			
			var comp = gm.AddComponent<AudioMixerManager>();
			comp.Init_Internal( );
			
			Instance = comp;
		}

		AudioMixer mMyMixer;
		
		AudioSource mBgmSource;
		AudioSource mSoundSource;


		/// <summary>
		/// Mixer levels written while the matching toggle or voice state is on; switching off
		/// writes -80 instead.
		/// </summary>
		float mSoundVol = -5;
		float mMusicVol = -15;
		float mMasterVol = 5;

		bool mMusicActive;
		bool mSoundActive;
		
		void Start( )
		{
			InitialEvent( );
		}

		void OnDestroy( )
		{
			ReleaseEvent( );
		}
				
		/// <summary>
		/// Routes the source to the first group FindMatchingGroups returns for the name, so the
		/// name must match at least one mixer group. Only the sound group gets 3D falloff: linear,
		/// from full level at 3 units to silence at 30.
		/// </summary>
		public void InitMixer( AudioSource _audioSource , string _soundType )
		{
			//獲得聲音類型的名字
			string mixerGroupName = _soundType;
			
			//找到對應的類型
			_audioSource.outputAudioMixerGroup = mMyMixer.FindMatchingGroups(mixerGroupName)[0];

			//設置類型音源最大聲和最小聲的距離
			if( _soundType == SoundMixer )
			{
				_audioSource.maxDistance = 30 ;
				_audioSource.minDistance = 3  ;

				_audioSource.rolloffMode = AudioRolloffMode.Linear;
			}
		}

		/// <summary>
		/// Walking flag per role, keyed by the role GameObject's instance ID as a string.
		/// OnRoleWalk sets it true before any delayed step can read it, and OnRoleWalkExit sets it
		/// false.
		/// </summary>
		Dictionary<string , bool> rolesWalking = new Dictionary<string, bool>();
		
		#region 初始化
		
		/// <summary>
		/// The mixer must be loaded before SoundActive and MusicActive are set, because their
		/// setters write to it. Both toggles start from the stored PlayerPrefsManager flags.
		/// </summary>
		void Init_Internal( )
		{
			//cache audio setting
			mMyMixer = Res.Load<AudioMixer>("MainAudio");
			mMyMixer.SetFloat("masterVol"  , mMasterVol);
			mMyMixer.SetFloat("ambVol"     , -10);
			mMyMixer.SetFloat("voiceVol"   , 5 );
			mMyMixer.SetFloat("intercomVol", 10 );

			SoundActive = PlayerPrefsManager.SFXActivated;
			MusicActive = PlayerPrefsManager.MusicActivated;

			mBgmSource   = gameObject.AddComponent<AudioSource>();
			mSoundSource = gameObject.AddComponent<AudioSource>();
		}

		#endregion
		
		/// <summary>
		/// Returns null and plays nothing in any of these cases: sound is off, the name is empty,
		/// SpawnManager is absent, or bundle _type is not loaded or lacks the clip. The clip comes
		/// from bundle _type, but the player unit is always the SoundPlayUnit prefab from
		/// "sound/game_sound", placed at _pos under _father.
		/// </summary>
		public SpawnUnit PlaySound( Vector3 _pos , Transform _father  , string _clipName , string _type = "sound/game_sound" , string _mixer = SoundMixer , bool _is3D = true , bool _isLoop = false )
		{
			if( !SoundActive ) return null;

			if( string.IsNullOrEmpty(_clipName) ) return null;

			if(!SpawnManager.IsExists)
				return null;

			AssetBundle bundle;
			if( AssetMan.TryGetAsset( _type , out bundle ) && bundle != null )
			{
				var clip = bundle.LoadAsset( _clipName , typeof(AudioClip) ) as AudioClip ;
				if( clip == null )
				{
					DebugHelper.LogErrorFormat("沒有對應的Sound Asset物件：{0}" , _clipName );
					return null;
				}

				var unit = SpawnManager.Instance.SpawnUnit( "sound/game_sound" , "SoundPlayUnit" , _pos , Quaternion.identity , _father , 60 ) as SoundPlayUnit ;
				unit.PlayAudioClip( clip , _mixer , _is3D , _isLoop );

				return unit;
			}

			DebugHelper.LogError("沒有sound的AssetBundle");
			
			return null;
		}

		/// <summary>
		/// Plays a clip loaded through Res on the one shared sound source, routed to _mixer, and
		/// spawns no unit. PlayOneShot lets repeated calls overlap on that source.
		/// </summary>
		public void PlaySoundFromBulitInAsset( string _clipName , string _mixer = SoundMixer )
		{
			if(string.IsNullOrEmpty(_clipName)) return;

			var clip = Res.Load<AudioClip>( _clipName ) ;

			if( clip == null )
			{
				DebugHelper.LogErrorFormat("沒有對應的Sound: {0}" , _clipName );
				return ;
			}

			InitMixer( mSoundSource , _mixer );
			mSoundSource.PlayOneShot(clip);
		}

		/// <summary>
		/// Waits _delayTime seconds, then plays at the transform's position at that moment. A
		/// destroyed transform compares equal to null in Unity, so in that case nothing plays.
		/// </summary>
		IEnumerator PlaySound_co( Transform _trans , string _soundName ,  float _delayTime , string _type = "sound/skill_sound"  )
		{
			yield return new WaitForSeconds( _delayTime );
			if(_trans != null)
				PlaySound( _trans.position , null , _soundName ,_type , SoundMixer , true , false );
		} 

		/// <summary>
		/// Setting it writes mSoundVol (-5) or -80 to the "soundVol" parameter. PlaySound also
		/// returns early while it is false.
		/// </summary>
		public bool SoundActive
		{
			get
			{
				return mSoundActive;
			}
			set 
			{
				mMyMixer.SetFloat( "soundVol" , value ? mSoundVol : -80 );

				mSoundActive = value;
			}

		}

		#region mMusic


		/// <summary>
		/// Loads the clip from the bundle asynchronously, and logs when the bundle is not loaded or
		/// lacks the clip.
		/// </summary>
		IEnumerator PlayMusic_co( string _musicName , string _type )
		{
			AssetBundle bundle;

			if( AssetMan.TryGetAsset( _type , out bundle ) && bundle != null )
			{
				var req = bundle.LoadAssetAsync( _musicName , typeof(AudioClip) );
				
				yield return req;

				var audio = req.asset as AudioClip ;

				if( audio == null )
				{
					DebugHelper.LogErrorFormat( "play music error, bundle {0} 沒有對應的Asset物件：{1}" , _type , _musicName );
					yield break;
				}

				PlayMusic( audio );
			}
			else
			{
				DebugHelper.LogErrorFormat( "找不到bundle :{0}" , _type );
			}


		}
		
		/// <summary>
		/// Runs the loader through Undead.StartCo and returns its YieldInstruction, so a caller can
		/// yield until the music starts.
		/// </summary>
		public YieldInstruction PlayMusic( string _musicName , string _type = "music/lobby_music" )
		{
			return Undead.StartCo( PlayMusic_co( _musicName , _type ) );
		}

		/// <summary>
		/// The caller must run this as a coroutine; nothing starts it here.
		/// </summary>
		public IEnumerator PlayMusicFromBuiltInAsync( string _musicName )
		{
			var loadCo = Res.LoadAsyc<AudioClip>( _musicName );
			yield return loadCo;


			var clip = loadCo.asset ;

			if(clip == null)
			{
				DebugHelper.LogErrorFormat( "Can't found [{0}] in res" , _musicName );
				
				yield break;
			}
			
			PlayMusic( clip as AudioClip);
		}

		/// <summary>
		/// Replaces whatever the music source was playing with the new clip, played 2D and looping
		/// on the music group.
		/// </summary>
		void PlayMusic( AudioClip _clip )
		{
			InitMixer( mBgmSource , MusicMixer );

			mBgmSource.clip = _clip;
			mBgmSource.spatialBlend = 0;
			mBgmSource.loop=true;
			mBgmSource.Play();
		}
		
		/// <summary>
		/// Same scheme as SoundActive, applied to "musicVol": -15 when on, -80 when off.
		/// </summary>
		public bool MusicActive
		{
			get
			{
				return mMusicActive;
			}
			
			set
			{
				mMyMixer.SetFloat( "musicVol" , value ? mMusicVol : -80 );

				mMusicActive = value;
			}
		}

		#endregion

		#region Eventcallback
		
		/// <summary>
		/// Subscribed in Start and removed in OnDestroy with the same handlers, so the static
		/// events stop calling this manager once it is destroyed.
		/// </summary>
		void InitialEvent()
		{
			CharacterStatus.Event_RoleAliveChanged += OnRoleAliveChanged;
			NetworkFrame.Event_RoleActionChange += OnRoleActionChange;

			WalkState.Event_RoleWalk += OnRoleWalk;
			WalkState.Event_notRoleWalk += OnRoleWalkExit;

			GameChatUI.Event_IsRecording += OnVoiceRecording;

			SkillManager.Event_SomebodyUseSkill += OnSomeoneUseSkill;
		}

		void ReleaseEvent()
		{

			CharacterStatus.Event_RoleAliveChanged -= OnRoleAliveChanged;
			NetworkFrame.Event_RoleActionChange -= OnRoleActionChange;
			
			WalkState.Event_RoleWalk -= OnRoleWalk;
			WalkState.Event_notRoleWalk -= OnRoleWalkExit;
			
			GameChatUI.Event_IsRecording -= OnVoiceRecording;
			
			SkillManager.Event_SomebodyUseSkill -= OnSomeoneUseSkill;
		}
		/// <summary>
		/// Dodge and all four climb states share the roll clip. Reload uses the reload clip of
		/// weapon slot 0 from the gun bundle, attached to the shoot point of the weapon operator
		/// for CharacterStatus.MinePlayerID. Any other action leaves soundName empty, so PlaySound
		/// returns without playing.
		/// </summary>
		void OnRoleActionChange( int _rid , Role.ActionState _action )
		{
			if(MonoSingletonBase<CharacterStatus>.Instance == null) return;

			var role = MonoSingletonBase<CharacterStatus>.Instance.GetPlayerObj( _rid );
			if( role == null ) return;

			Transform body = null;
			var soundName = string.Empty ;
			var type = "sound/game_sound";

			switch(_action)
			{
				case Role.ActionState.Dodge:
				case Role.ActionState.ClimbL:
				case Role.ActionState.ClimbF:
				case Role.ActionState.ClimbB:
				case Role.ActionState.ClimbR:
					soundName = "TPSM人物翻滾";
					break;

				case Role.ActionState.Reload:
					IWeapon iWeapon = MonoSingletonBase<AttackManager>.Instance.GetPlayerWeapon( _rid , 0 );
					
					if( iWeapon != null && iWeapon.WData != null )
					{
						soundName = iWeapon.WData.ReloadSoundName;
						var wp = MonoSingletonBase<CharacterStatus>.Instance.GetWeaponOperator( MonoSingletonBase<CharacterStatus>.Instance.MinePlayerID );
						if(wp != null) body = wp.GetUsingShootPoint();
					}
					type = "sound/gun_sound";

					break;
			}
			
			PlaySound(role.transform.position ,body, soundName , type );
		
		}
		
		void OnVoiceRecording( bool _isRecording )
		{
			// Mutes master output while voice is recording, and restores mMasterVol (5)
			// afterwards.
			mMyMixer.SetFloat("masterVol" , _isRecording ? -80 : mMasterVol );                     
		}
		
		/// <summary>
		/// Plays one step at once and a second one after waitTime: 0.32 s, or 0.385 s for "joker".
		/// </summary>
		void OnRoleWalk( string _modelName , GameObject _role )
		{
			// Integer Random.Range excludes its upper bound, so the clip is one of tpsm_step1 to
			// tpsm_step5.
			string             soundName = "tpsm_step"+UnityEngine.Random.Range(1,6); 
			
			float              waitTime = 0.32F;

			rolesWalking[_role.GetInstanceID().ToString()] = true;
			
			switch(_modelName)
			{
				case "joker":
					waitTime = 0.385F; 
					break;
			}
			
			PlaySound(_role.transform.position , null ,soundName);
			
			StartCoroutine( secFoot(_role.transform , waitTime ) );
		}
		
		/// <summary>
		/// The second step is skipped if the role was destroyed or its walk ended during the wait.
		/// </summary>
		IEnumerator secFoot( Transform _target , float _secTime )
		{
			yield return new WaitForSeconds( _secTime );
			if(_target == null) yield break ;
			if(rolesWalking[_target.gameObject.GetInstanceID().ToString()])
				PlaySound(_target.position , null, "tpsm_step"+UnityEngine.Random.Range(1,6)) ;
		}
		
		void OnRoleWalkExit( GameObject _role )
		{
			rolesWalking[_role.GetInstanceID().ToString()] = false;
		}
		
		/// <summary>
		/// Only FlashAppear has a sound: "K0028b" from the skill bundle, played 0.25 s later at the
		/// player's RoleBodyPt.
		/// </summary>
		void OnSomeoneUseSkill( int _player,string _skillID,SkillType _skillType , int _skillItemID )
		{
			switch(_skillType)
			{
				case SkillType.FlashAppear:
					StartCoroutine( PlaySound_co( MonoSingletonBase<CharacterStatus>.Instance.GetPlayerOperator(_player).RoleBodyPt,"K0028b" , 0.25F  ) );
					break;
			}
		}
		
		/// <summary>
		/// ALIVE plays "alive". DIED picks a clip by model name, falling back to mDied1 for
		/// unlisted models. Any other state leaves the name empty, so nothing plays.
		/// </summary>
		void OnRoleAliveChanged( int _rid , CharacterStatus.PlayerStatus.AliveState _aliveState )
		{
			if(MonoSingletonBase<CharacterStatus>.Instance == null) return;

			var role = MonoSingletonBase<CharacterStatus>.Instance.GetPlayerObj( _rid );
			if(role == null) return;
			
			var agent = role.transform; 
			var modelName = MonoSingletonBase<CharacterStatus>.Instance.GetPlayerModelName(_rid);
			
			var soundName = string.Empty;
			switch(_aliveState)
			{
			case CharacterStatus.PlayerStatus.AliveState.ALIVE:
				soundName = "alive";
				break;
			case CharacterStatus.PlayerStatus.AliveState.DIED:
				switch(modelName)
				{
					case "ace":
					case "shot":
						soundName = "mDied2";
						break;
					case "musashi":
						soundName = "mDied1";
						break;
					case "smoke":
						soundName = "mDied3";
						break;
					case "beast":
						soundName = "mDied4";
						break;
					case "noise":
						soundName = "fDied3";
						break;
					case "gamba":  
						soundName = "fDied8";
						break;  
					case "duc":
						soundName = "oDied1";
						break;
					case "horror":
						soundName = "fDied4";
						break;
					case "azel":
					case "fox":
						soundName = "fDied6";
						break;
					case "joker":
						soundName = "fDied7";
						break; 
					case "fury":
						soundName = "fDied1";
						break;
					case "beauty":
						soundName = "fDied5";
						break; 
					default:
						soundName = "mDied1";
						break;
				}
				break;
			}

			PlaySound(agent.position , null , soundName );
		}

		#endregion
	}
}
