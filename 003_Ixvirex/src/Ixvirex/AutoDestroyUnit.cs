using UnityEngine;

namespace Ixvirex
{
    /// <summary>
    /// This Script can destory object after the special time.
    /// </summary>
    public class AutoDestroyUnit : SpawnUnit 
    {
        /// <summary>
        /// Only Loop triggers the fade-out animation; Once just despawns on time, and CodeControl
        /// never ticks, so code must despawn it.
        /// </summary>
        public enum emRecycleType
        {
            Once        = 0 ,       // Aotu reclyle after time.
            CodeControl = 1 ,       // by code control.
            Loop        = 2         // Loop recycle
        }

        [SerializeField] private float          m_AutoDestroyTime        ;      // object after m_AutoDestroyTime will be destroied[unit s]. 
        [SerializeField] private emRecycleType  m_RecycleType    = 0     ;      // how's type to auto recycle.   
        [SerializeField] private float          m_FadeOutTime            ;      // fade out can't ovr the recycle time.

        private Animator mCachedAni ;
        private float mTickNow ;
        private bool mIsFadeOut = false ;

        /// <summary>
        /// Pooled units are reused, so the timer and fade flag must reset on every respawn.
        /// </summary>
        public override void Respawn ()
        {
            base.Respawn ();

            mTickNow = 0f ;

            mIsFadeOut = false ;
            
            if( mCachedAni == null )
				mCachedAni = gameObject.GetComponent<Animator>( );
        }

        protected override void Update ()
        {
            base.Update () ;

            if( m_RecycleType == emRecycleType.CodeControl )
                return ;

            mTickNow += Time.deltaTime ;

            // Fade-out fires once, m_FadeOutTime seconds before the end; with destroy 5 and fade 1
            // it starts after 4 s.
            if( !mIsFadeOut && mCachedAni != null && m_RecycleType == emRecycleType.Loop && mTickNow  > ( m_AutoDestroyTime - m_FadeOutTime ) )
            {

                if( mCachedAni.ContainsParam( "FadeOut" , AnimatorControllerParameterType.Trigger ))  
                {
                    mCachedAni.SetTrigger("FadeOut");  
                }
                
                mIsFadeOut = true ;
            }

            // If m_AutoDestroyTime is zero the unit despawns on its first Update after respawn.
            if( mTickNow >= m_AutoDestroyTime )
                this.Despawn();
        }
        /// <summary>
        /// Auto destroy timer.
        /// </summary>
        public void SetTimer( float _sec )
        {
            m_AutoDestroyTime = _sec ;
        }

    }

}
