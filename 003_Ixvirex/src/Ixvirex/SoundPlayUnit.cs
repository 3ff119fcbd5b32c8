/*
 * Pooled unit that plays one clip on its required AudioSource, either 3D or 2D, routed to a named
 * mixer group.
 */
using UnityEngine;

namespace Ixvirex
{
    [RequireComponent(typeof(AudioSource))]
    public class SoundPlayUnit : SpawnUnit
    {
        
		AudioSource mCachedSource ;
 
        public AudioSource CachedSource
        {
            get
            {
                return mCachedSource;
            }
        }

        protected override void Awake ( )
        {
            base.Awake ( ) ;

			mCachedSource = gameObject.GetComponent<AudioSource>();
        }

        public void PlayAudioClip( AudioClip _clip , string _mixerGroup , bool _is3D , bool _isLoop )
        {
            mCachedSource.clip = _clip ;
			mCachedSource.spatialBlend = _is3D ? 1 : 0;
            mCachedSource.Play( ) ;
			mCachedSource.loop = _isLoop;

			// A non-looping clip despawns the unit back to its pool after the clip's length. A
			// looping clip keeps the unit until other code despawns it.
			if(!_isLoop)
            	Invoke("Despawn" , mCachedSource.clip.length) ;

			AudioMixerManager.Instance.InitMixer( mCachedSource , _mixerGroup );
		}
    }
}
