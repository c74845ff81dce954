/*
 * Relays collectable requests from game logic to whichever view has set the matching delegate
 * field. The three spawn methods do not call their delegate directly: they queue the call on the
 * shared ViewUpdateEvents bus, so it runs when the bus is processed. DisplayHC and ProcessHC call
 * their delegates immediately. Every method does nothing when its delegate is unset, so a request
 * made before a view subscribes is dropped rather than kept for later.
 */
using Data;
using Scripts;

namespace Gameplay.Models
{
    public class CollectableManagerModel
    {
        public delegate void SpawnCoinsEvent(int numCoins, double coinValue, int remainder);
        public SpawnCoinsEvent spawnSCCoinsEvent;

        public delegate void SpawnCoinOfOneValueEvent(int numCoins);
        public SpawnCoinOfOneValueEvent spawnHCCoinsEvent;

        public delegate void DisplayHCCollect();
        public DisplayHCCollect onDisplayHC;

        public delegate void ProcessHCCollect(double value);
        public ProcessHCCollect onProcessHC;

        public delegate void SpawnConsummableEvent(ConsumableData cons);
        public SpawnConsummableEvent spawnConsumEvent;

        ViewUpdateEvents m_UpdateEvents;

        public CollectableManagerModel(ViewUpdateEvents eventBus)
        {
            m_UpdateEvents = eventBus;
        }
        
        public void SpawnSoftCurrencyCoins(int numCoins, double coinValue, int remainder)
        {
            // The null check happens when the request is made, but the queued lambda reads the
            // delegate field again when the bus runs it, so it calls whatever the field holds at
            // that time.
            if (spawnSCCoinsEvent != null)
            {
                m_UpdateEvents.AddEvent(() => spawnSCCoinsEvent(numCoins, coinValue, remainder));
            }
        }

        public void SpawnHardCurrencyCoins(int numCoins)
        {
            if (spawnHCCoinsEvent != null)
            {
                m_UpdateEvents.AddEvent(() => spawnHCCoinsEvent(numCoins));
            }
        }
        
        public void SpawnConsummable(ConsumableData cons)
        {
            if (spawnConsumEvent != null)
            {
                m_UpdateEvents.AddEvent(() => spawnConsumEvent(cons));
            }
        }

        public void DisplayHC()
        {
            if (onDisplayHC != null)
            {
                onDisplayHC();
            }
        }

        public void ProcessHC(double value)
        {
            if (onProcessHC != null)
            {
                onProcessHC(value);
            }
        }
    }
}
