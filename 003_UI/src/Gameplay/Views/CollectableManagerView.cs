/*
 * Pools currency pickups and moves them from spawn, through collection, to a flight toward an
 * on-screen counter; it also spawns consumable pickups. OnEnable fills the soft and hard queues
 * and looks up the UI targets by tag. SpawnCurrency takes a pickup from a queue, or creates one
 * when the queue is empty, and adds it to m_ActiveCurrency. Each Update ticks the active pickups.
 * Those flagged collected move to m_CollectedCurrency, fire collectionStart and a coin text
 * particle, then travel to their counter. On arrival they return to their queue, and their values
 * are summed into at most one collectionEnd call per currency type per frame.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Gameplay.Views
{
    public class CollectableManagerView : MonoBehaviour
    {
        /// <summary>
        /// These sizes only set how many instances OnEnable creates up front. SpawnCurrency creates
        /// more when a queue is empty, and those also go back to the queue, so a pool can grow past
        /// this size.
        /// </summary>
        public int softCurrencyPoolSize = 200;
        public int hardCurrencyPoolSize = 10;

        public ConsumableCollectable consumablePrefab;
        public OnCollectCurrency collectionStart;
        public OnCollectCurrency collectionEnd;
        public CurrencyCollectable softCurrencyPrefab;
        public CurrencyCollectable hardCurrencyPrefab;
        /// <summary>
        /// Update divides frame time by travelTime to get the step passed to UpdateDestination.
        /// </summary>
        public float travelTime;
        public float autoCollectTime;
        public Transform spawnPoint;
        /// <summary>
        /// Each spawn draws x and y separately between these bounds, so the defaults give each axis
        /// a force from -1 to 1.
        /// </summary>
        public Vector2 minForces = -Vector2.one;
        public Vector2 maxForces = Vector2.one;

        /// <summary>
        /// Used in GetCollectPointFromGo to turn a UI screen point back into a world position.
        /// </summary>
        public Camera cameraRenderedAgainst;

        public StringParticleManager m_StringParticleManager;

        private GameObject softCurrencyCollectionTarget;
        private GameObject hardCurrencyCollectionTarget;
        private GameObject consummableCollectionTarget0;
        private GameObject consummableCollectionTarget1;
        private GameObject consummableCollectionTarget2;

        /// <summary>
        /// These tags are looked up once in OnEnable. A target missing at that moment stays null,
        /// and its collect point then falls back to zero.
        /// </summary>
        public string scCollectionPointTag = "SCCollectionPoint";
        public string hcCollectionPointTag = "HCurrencyCP";
        public string consummableCP0Tag = "ConsummableSlot1";
        public string consummableCP1Tag = "ConsummableSlot2";
        public string consummableCP2Tag = "ConsummableSlot3";

        /// <summary>
        /// A currency pickup moves from its pool to m_ActiveCurrency, then to m_CollectedCurrency,
        /// then back to the pool of its type.
        /// </summary>
        private Queue<CurrencyCollectable> m_SoftCurrencyPool;
        private Queue<CurrencyCollectable> m_HardCurrencyPool;
        private List<CurrencyCollectable> m_ActiveCurrency;
        private List<CurrencyCollectable> m_CollectedCurrency;

        private void OnEnable()
        {
            m_SoftCurrencyPool = new Queue<CurrencyCollectable>(softCurrencyPoolSize);
            m_HardCurrencyPool = new Queue<CurrencyCollectable>(hardCurrencyPoolSize);
            m_ActiveCurrency = new List<CurrencyCollectable>();
            m_CollectedCurrency = new List<CurrencyCollectable>();

            for(int i = 0; i < softCurrencyPoolSize; ++i)
            {
                m_SoftCurrencyPool.Enqueue( CreateCurrency( ECurrencyType.Soft ) );
            }

            for( int i = 0; i < hardCurrencyPoolSize; ++i )
            {
                m_HardCurrencyPool.Enqueue( CreateCurrency( ECurrencyType.Hard ) );
            }

            softCurrencyCollectionTarget = GameObject.FindGameObjectWithTag( scCollectionPointTag );
            hardCurrencyCollectionTarget = GameObject.FindGameObjectWithTag( hcCollectionPointTag );

            consummableCollectionTarget0 = GameObject.FindGameObjectWithTag( consummableCP0Tag );
            consummableCollectionTarget1 = GameObject.FindGameObjectWithTag( consummableCP1Tag );
            consummableCollectionTarget2 = GameObject.FindGameObjectWithTag( consummableCP2Tag );
        }

        private void OnDisable()
        {
            softCurrencyCollectionTarget = null;
            hardCurrencyCollectionTarget = null;

            // Each pickup's GameObject is destroyed, so no pooled, active or flying pickup is left
            // behind.
            while( m_SoftCurrencyPool.Count > 0 )
            {
                Destroy( m_SoftCurrencyPool.Dequeue().gameObject );
            }
            m_SoftCurrencyPool = null;

            while( m_HardCurrencyPool.Count > 0 )
            {
                Destroy( m_HardCurrencyPool.Dequeue().gameObject );
            }
            m_HardCurrencyPool = null;

            for( int i = 0; i < m_ActiveCurrency.Count; ++i )
            {
                Destroy( m_ActiveCurrency[i].gameObject );
            }
            m_ActiveCurrency = null;

            for( int i = 0; i < m_CollectedCurrency.Count; ++i )
            {
                Destroy( m_CollectedCurrency[i].gameObject );
            }
            m_CollectedCurrency = null;
        }

        private void Update()
        {
            // Targets are read every frame, so a moving counter is followed while coins fly. A
            // missing target gives the origin.
            Vector2 softCCP = GetCollectPointFromGo( softCurrencyCollectionTarget, Vector3.zero );
            Vector2 hardCCP = GetCollectPointFromGo( hardCurrencyCollectionTarget, Vector3.zero );

            float dt = Time.deltaTime;
            
            // The loop runs backwards so that RemoveAt(i) does not shift an unvisited element into
            // the slot just checked.
            for( int i = m_ActiveCurrency.Count - 1; i >= 0; --i)
            {
                CurrencyCollectable cc = m_ActiveCurrency[i];
                cc.UpdateTimer( dt );
                if( cc.isCollected )
                {
                    m_ActiveCurrency.RemoveAt( i );
                    m_CollectedCurrency.Add( cc );
                    if( collectionStart != null )
                    {
                        collectionStart( cc.ctype, cc.value );
                    }

                    // The text particle is placed using Camera.main, not cameraRenderedAgainst.
                    var screenPos = Camera.main.WorldToScreenPoint(cc.transform.position);
                    m_StringParticleManager.FireCoinParticle( cc.value, screenPos );
                }
            }

            // With dt 0.016 and travelTime 0.5, each pickup is given a step of 0.032 this frame.
            float factor = dt / travelTime;

            // Values are summed so listeners get one call per type. Three soft coins of value 5
            // landing in the same frame give one collectionEnd with 15.
            double collectedSc = 0;
            double collectedHc = 0;
            for(int i = m_CollectedCurrency.Count - 1; i >= 0; --i)
            {
                CurrencyCollectable cc = m_CollectedCurrency[i];

                Vector2 dest = (cc.ctype == ECurrencyType.Soft) ? softCCP : hardCCP;

                cc.UpdateDestination( factor, dest );
                if( cc.isDoneTravel )
                {
                    m_CollectedCurrency.RemoveAt( i );
                    switch( cc.ctype )
                    {
                        case ECurrencyType.Soft:
                            m_SoftCurrencyPool.Enqueue( cc );
                            collectedSc += cc.value;
                            break;
                        case ECurrencyType.Hard:
                            m_HardCurrencyPool.Enqueue( cc );
                            collectedHc += cc.value;
                            break;
                    }
                    cc.DeinitSpawn();
                }
            }

            if(collectionEnd != null)
            {
                if( collectedSc > 0 )
                {
                    collectionEnd.Invoke( ECurrencyType.Soft, collectedSc );
                }

                if( collectedHc > 0 )
                {
                    collectionEnd.Invoke( ECurrencyType.Hard, collectedHc );
                }
            }
        }

        /// <summary>
        /// Takes the RectTransform's world position and converts it to screen coordinates with a
        /// null camera, which reads it as overlay-canvas pixels. It then converts that to world
        /// space through cameraRenderedAgainst at depth 0, and the Vector3 result drops its z when
        /// returned. A null target, or one with no RectTransform, gives defaultPosition.
        /// </summary>
        Vector2 GetCollectPointFromGo( GameObject target, Vector2 defaultPosition )
        {
            if( target != null )
            {
                RectTransform destRect = target.GetComponent<RectTransform>();
                if( destRect != null )
                {
                    Vector2 worldPoint = destRect.position;
                            Vector2 collectPoint = RectTransformUtility.WorldToScreenPoint(null, worldPoint);
                            return cameraRenderedAgainst.ScreenToWorldPoint(new Vector3(collectPoint.x, collectPoint.y, 0));
                }
            }
            return defaultPosition;
        }

        /// <summary>
        /// Indexes 0 to 2 map to the three consumable slots. Any other index returns the origin.
        /// </summary>
        public Vector2 GetConsumableDestination(int index)
        {
            switch(index)
            {
                case 0:
                    return GetCollectPointFromGo( consummableCollectionTarget0, Vector2.zero );
                case 1:
                    return GetCollectPointFromGo( consummableCollectionTarget1, Vector2.zero );
                case 2:
                    return GetCollectPointFromGo( consummableCollectionTarget2, Vector2.zero );
                default:
                    return Vector2.zero;
            }
        }

        /// <summary>
        /// New pickups start inactive and are parented to spawnPoint without keeping their world
        /// position. An unlisted currency type throws.
        /// </summary>
        CurrencyCollectable CreateCurrency(ECurrencyType ctype)
        {
            CurrencyCollectable newCurrency;
            switch(ctype)
            {
                case ECurrencyType.Soft:
                    newCurrency = Instantiate( softCurrencyPrefab );
                    break;
                case ECurrencyType.Hard:
                    newCurrency = Instantiate( hardCurrencyPrefab );
                    break;
                default:
                    throw new Exception( "Unknown currency type." );
            }

            newCurrency.gameObject.SetActive( false );

            newCurrency.transform.SetParent( spawnPoint, false );

            newCurrency.ctype = ctype;

            return newCurrency;
        }

        public void SpawnCurrency(ECurrencyType ctype, double value)
        {
            Queue<CurrencyCollectable> targetQueue;
            switch(ctype)
            {
                case ECurrencyType.Soft:
                    targetQueue = m_SoftCurrencyPool;
                    break;
                case ECurrencyType.Hard:
                    targetQueue = m_HardCurrencyPool;
                    break;
                default:
                    throw new Exception( "Unknown currency type." );
            }

            // An empty queue never blocks a spawn; a fresh instance is created instead.
            CurrencyCollectable newCurrency = (targetQueue.Count > 0) ? targetQueue.Dequeue() : CreateCurrency( ctype );

            newCurrency.value = value;
            // A reused pickup may have ended its flight anywhere, so it is reset to the spawnPoint
            // origin before InitSpawn.
            newCurrency.transform.localPosition = Vector3.zero;
            newCurrency.transform.localRotation = Quaternion.identity;

            Vector2 randomForces;
            randomForces.x = UnityEngine.Random.Range( minForces.x, maxForces.x );
            randomForces.y = UnityEngine.Random.Range( minForces.y, maxForces.y );

            newCurrency.InitSpawn( autoCollectTime, randomForces );

            m_ActiveCurrency.Add( newCurrency );
        }

        /// <summary>
        /// The consumable is not pooled or put in any list here. It gets the icon and callback and
        /// is left to itself.
        /// </summary>
        public void SpawnConsumable(Sprite icon, OnCollectConsumableStart onCollectStart)
        {
            ConsumableCollectable consumable = Instantiate<ConsumableCollectable>( consumablePrefab );
            if(consumable != null)
            {
                consumable.Init( onCollectStart, icon );
            }
        }

        /// <summary>
        /// Returns every soft pickup, whether waiting or in flight, to the soft pool without firing
        /// collectionStart or collectionEnd. Hard pickups are left as they are.
        /// </summary>
        public void CleanupSoftCurrency()
        {
            for( int i = m_ActiveCurrency.Count - 1; i >= 0; --i )
            {
                CurrencyCollectable collectable = m_ActiveCurrency[i];
                if( collectable.ctype == ECurrencyType.Soft )
                {
                    m_ActiveCurrency.RemoveAt( i );
                    m_SoftCurrencyPool.Enqueue( collectable );
                    collectable.DeinitSpawn();
                }
            }

            for( int i = m_CollectedCurrency.Count - 1; i >= 0; --i )
            {
                CurrencyCollectable collectable = m_CollectedCurrency[i];
                if( collectable.ctype == ECurrencyType.Soft )
                {
                    m_CollectedCurrency.RemoveAt( i );
                    m_SoftCurrencyPool.Enqueue( collectable );
                    collectable.DeinitSpawn();
                }
            }
        }
    }
}
