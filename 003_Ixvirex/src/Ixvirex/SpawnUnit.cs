/*
 * Base class for pooled objects. Respawn activates the object and marks it spawned, while PreSpawn
 * and Despawn deactivate it and mark it despawned. Despawn then calls OnDespawnHandler and
 * OnDestroy calls OnDestroyHandler, which let the owning pool requeue or forget the unit.
 * Overrides need to call the base version, or the state flag and handler calls are skipped.
 */
using System;
using UnityEngine;

namespace Ixvirex
{
    public abstract class SpawnUnit : MonoBehaviour
    {
        public enum emSpawnState
        {
            Spawn ,
            Despawn
        }

        public SpawnUnit.emSpawnState SpawnState { get; private set; }

        public Action<SpawnUnit> OnDespawnHandler = null ;
        public Action<SpawnUnit> OnDestroyHandler = null ;

        public string FromAsset = null  ;
        public int Index ;
        

        /// <summary>
        /// Index and name in brackets: Index 3 with name "SoundPlayUnit" gives "[3-SoundPlayUnit]".
        /// </summary>
        public string Tag { get{ return string.Format( "[{0}-{1}]" , Index , name );} }

        public void PreSpawn()
        {
            SpawnState = emSpawnState.Despawn ;

            gameObject.SetActive( false );
        }

        public virtual void Respawn()
        {
            SpawnState = emSpawnState.Spawn ;

            gameObject.SetActive( true )   ;
        }

        public virtual void Despawn()
        {
            SpawnState = emSpawnState.Despawn ;
  
            gameObject.SetActive( false )  ;

            if( OnDespawnHandler != null )  OnDespawnHandler( this );
        }

        protected virtual void Awake( )  {}
        protected virtual void Start( )  {}

        protected virtual void Update( ) {}

        protected virtual void OnDestroy()
        {
            if( OnDestroyHandler != null )  OnDestroyHandler( this );
        }
    }
}
