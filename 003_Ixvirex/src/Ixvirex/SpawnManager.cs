/*
 * Pools GameObjects that are loaded from asset bundles and carry a SpawnUnit component. A
 * two-level dictionary maps bundle name, then asset name, to a UnitMan that holds an alive list
 * and an idle queue. Spawning reuses an idle unit or instantiates a new one, then activates it.
 * Each unit reports back through handlers that its UnitMan sets at instantiation: Despawn requeues
 * it and destruction drops it. The manager itself is a scene singleton reached through Instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Ixvirex
{

    public class SpawnManager : MonoBehaviour
    {
		// SpawnType - SpawnUnit - UniMan

        static  SpawnManager        mInstance ;

        class TypeMan
        {
            public Dictionary<string ,  Dictionary<string , UnitMan   > > Dict = new Dictionary<string ,  Dictionary<string , UnitMan   > >();

            /// <summary>
            /// Creates both dictionary levels on first use. Returns null for an empty bundle name
            /// or asset name.
            /// </summary>
            public UnitMan GetOrNewUnitMan( string _typeName , string _name  )
            {
                
                if( string.IsNullOrEmpty(_typeName) )
                {
					DebugHelper.LogError( "_typeName is null!!" );
                    return null;
                }

                if( string.IsNullOrEmpty(_name ) )
                {
					DebugHelper.LogError( "_name is null!!" );
                    return null ;
                }
                else
                {
                    Dictionary<string, UnitMan> nameDict ;
                    if(!Dict.TryGetValue( _typeName , out nameDict ))
                    {
                        nameDict = new Dictionary<string, UnitMan>();
                        Dict[_typeName] = nameDict ;
                    }

                    UnitMan uMan ;
                    if( !nameDict.TryGetValue( _name , out uMan ) )
                    {
                        uMan = new UnitMan( _name );
                        nameDict[_name] = uMan ;
                    }

                    return uMan ;
                }
            }
        }

        /// <summary>
        /// One pool per bundle and asset pair. A unit sits in AliveList while spawned and in
        /// IdleQueue while parked.
        /// </summary>
        class UnitMan
        {
            /// <summary>
            /// Holds the asset name that GetOrNewUnitMan passes in.
            /// </summary>
            public string TypeName ;
            /// <summary>
            /// Next Index given to a new instance. It counts from 0 within each pool, not across
            /// pools.
            /// </summary>
            public int SpawnIndex ;
            public List<SpawnUnit> AliveList = new List<SpawnUnit> ();
            public Queue<SpawnUnit> IdleQueue = new Queue<SpawnUnit>();

            public UnitMan( string _typeName )
            {
                this.TypeName = _typeName ;
            }

            /// <summary>
            /// Instantiates the unit at the origin, deactivates it and parks it as idle, without
            /// adding it to AliveList.
            /// </summary>
            public SpawnUnit PreSpawn( string _type , string _name , Transform _fatherTrans )
            {
                var u = Spawn( _type , _name , Vector3.zero , Quaternion.identity , _fatherTrans );
                if( u != null )
                {
                    u.PreSpawn();
                    IdleQueue.Enqueue( u );
                }
                return u ;
            }

            /// <summary>
            /// Idle units are reused first and moved to the requested pose and parent. New ones are
            /// built only when the queue is empty. Either way the result joins AliveList and
            /// Respawn reactivates it.
            /// </summary>
            public SpawnUnit GetUnit( string _type , string _name , Vector3 _pos , Quaternion _rot , Transform _fatherTrans )
            {
                SpawnUnit ret ;

                if( IdleQueue.Count <= 0 )
                {
                    ret = Spawn( _type , _name , _pos , _rot , _fatherTrans );
                }
                else
                {
                    ret = IdleQueue.Dequeue();
                    var trans = ret.transform ;
                    trans.position = _pos ;
                    trans.rotation = _rot ;
                    trans.SetParent( _fatherTrans ) ;
                    ret.FromAsset = _type;
                }

                if(ret != null)
                {
                    AliveList.Add(ret);
                    ret.Respawn();
                }
                return ret ;
            }

            /// <summary>
            /// Returns null, with a log, if the bundle is not loaded, lacks the asset, or the
            /// prefab has no SpawnUnit. Instantiating the component clones its whole GameObject.
            /// </summary>
            SpawnUnit Spawn( string _type , string _name , Vector3 _pos , Quaternion _rot , Transform _fatherTrans )
            {
                AssetBundle bundle;
                if( AssetMan.TryGetAsset( _type , out bundle ) && bundle != null )
                {
                    var asset = bundle.LoadAsset( _name , typeof(GameObject) ) as GameObject;
                    if( asset == null ) 
					{
						DebugHelper.LogErrorFormat( "{0} 沒有對應的Asset物件：{1}" , _type , _name );
                        return null;
					}
                    
                    Tools.ResetShaders(asset);

                    var unit = asset.GetComponent<SpawnUnit>();
                    if(unit == null)
                    {
						LoggerBase<Willy>.Error( "Asset物件沒有掛載 SpawnUnit: " , _name );
                        return null;
                    }


                   
                    unit = (SpawnUnit)Object.Instantiate( unit , _pos , _rot ) ;
                    unit.Index  = SpawnIndex ++ ;
                    // Overwrites the clone's default name, so Tag shows the asset name.
                    unit.name = _name ;
                    unit.transform.SetParent(_fatherTrans);

                    unit.FromAsset = _type;

                    // Binding the handlers here is what lets the unit return to this pool; units
                    // made elsewhere have none.
                    unit.OnDespawnHandler = OnUnitDespawn;
                    unit.OnDestroyHandler = OnUnitDestory ;

                    return unit ;
                }

				Dean.Error( "沒有對應的AssetBundle：" , _type );
                return null;
            }

            /// <summary>
            /// A unit that is already idle is not queued a second time.
            /// </summary>
            void OnUnitDespawn( SpawnUnit _u )
            {
                // Double Despawn: the first call moves the unit from alive to idle. The second
                // call fails Remove, finds the unit already queued and returns, so it is never
                // queued twice. A unit found in neither list is logged and then queued.
                if( !AliveList.Remove(_u) ) 
				{
                    // Logging failures are swallowed, so they cannot stop the requeue.
                    try
                    {
						DebugHelper.LogWarningFormat( "Despawn 時並不再 alive 清單中 {0} : {1}" , _u.Tag , _u.FromAsset );
                    }
                    catch{}
					if( IdleQueue.Contains(_u) ) return ;
				}
                    

                IdleQueue.Enqueue(_u) ;
            }

            /// <summary>
            /// Drops the destroyed unit from AliveList and rebuilds IdleQueue without it, so
            /// GetUnit cannot dequeue it later.
            /// </summary>
            void OnUnitDestory( SpawnUnit _u )
            {

                bool ret = true ;

                ret &= AliveList.Remove( _u );

                Queue<SpawnUnit> newQueue = new Queue<SpawnUnit>() ; 
                foreach( var unit in IdleQueue )
                {
                    if( unit.Equals( _u ) )
                    {
                        ret &= true ;
                    }
                    else
                    {
                        newQueue.Enqueue( unit ) ;
                    }
                }

                // The queue is replaced only when the unit was actually found in it.
                if( newQueue.Count != IdleQueue.Count )
                {
                    IdleQueue = newQueue ;
                }
                

                
            }
        }
        
        TypeMan mTypeMan = new TypeMan() ;

        public static  SpawnManager Instance
        {
            get
            {
                return SpawnManager.mInstance ;
            }
            private set
            {
                SpawnManager.mInstance = value ;
            }
        }

        public static bool IsExists
        {
            get
            {
                return SpawnManager.mInstance != null ;
            }
        }
        
        protected void Awake()
        {
            Tools._Static.InitStaticVariable(this,ref mInstance);
        }
        protected void OnDestroy()
        {
            Tools._Static.DestroyStaticVariable(this,ref mInstance);
        }
        
        /// <summary>
        /// Fills a pool ahead of time and spreads the instantiation over frames; an empty name
        /// skips the work.
        /// </summary>
        public IEnumerator PreSpawnUnit_co( string _type , string _name , int _totalNumber , int _countPreFrame = 1 )
        {
            if( string.IsNullOrEmpty(_name) ) yield break ;

            // Waits one frame before the first instantiation.
            yield return null ;

            int count = 0 ;
            // Example with the default of 1: it becomes 2, and a frame is yielded when count is 0,
            // 2, 4 and so on. So the first unit gets a frame to itself, and two units follow per
            // frame after that.
            _countPreFrame ++ ;

            var man = mTypeMan.GetOrNewUnitMan( _type , _name );
            for( int i = 0 ; i < _totalNumber ; i ++ )
            {
                man.PreSpawn( _type , _name , this.transform );
                if( count++ % _countPreFrame == 0 )
                    yield return null;
            }
        }

        /// <summary>
        /// Returns null for an empty name or when the pool cannot produce a unit. Without
        /// _fatherTrans the unit is parented to this manager.
        /// </summary>
        public SpawnUnit SpawnUnit( string _type , string _name , Vector3 _pos , Quaternion _rot , Transform _fatherTrans = null , float _deathTime = 30 )
        {
            if( string.IsNullOrEmpty(_name) ) return null;

            var uMan = mTypeMan.GetOrNewUnitMan( _type , _name ); 
            if( uMan == null ) return null ;

            
            var unit = uMan.GetUnit( _type , _name , _pos , _rot , _fatherTrans == null ? this.transform : _fatherTrans );
            if(unit == null) 
				DebugHelper.LogErrorFormat( "SpawnUnit err : {0}, {1}" , _type , _name );

            return unit ;
        }
    }
}
