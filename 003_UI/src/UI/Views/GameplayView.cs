/*
 * Drives the battle screen: it spawns and switches the shown enemy or final boss, updates health,
 * stage, gold and progression displays, runs the boss countdown and enemy death animation, and
 * turns screen taps into hits. Init must run first to store the boss-failed callback and death
 * time, and SetDungeonMode must run before any health or timer update, because it picks the
 * sliders those methods write to. SetupEnemies fills a pool keyed by EnemyData instance ID that
 * SetEnemy draws from, and SetupFinalBoss prepares an inactive boss that SetEnemy uses for
 * isFinalBoss. Update passes new touches to OnTap, which fires touch triggers, onTap and a hero
 * attack.
 */
using GameClient.Localization.UI;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Gameplay;
using Extensions;
using Data;

namespace UI.Views
{
    public class GameplayView : MonoBehaviour {

        /// <summary>
        /// Per-enemy display values passed to SetEnemy; enemyId selects the pooled object, and
        /// enemyHealth arrives as preformatted text.
        /// </summary>
        public struct EnemyViewData
        {
            public int enemyId;
            public string enemyName;
            public string enemyHealth;
            public Vector3 enemyScale;
            public Vector3 enemyPosition;
        }

        public struct EraViewData
        {
            public List<GameObject> enemyObjList;
            public GameObject finalBoss;
            public string costumeSuffix;
            public Sprite bgSkySprite;
            public Material bgMat;
            public Sprite bgGroundSprite;
            public Vector3 enemyPosition;
            public Vector3 enemyScale;
            public Vector3 miniBossPosition;
            public Vector3 MiniBossScale;
            public Vector3 finalBossScale;
            public Vector3 finalBossPosition;
        }

        /// <summary>
        /// Capacity of the tap overlap buffer; when a tap touches more than 40 colliders, only 40
        /// are returned and handled.
        /// </summary>
        private const int m_ColliderCacheSize = 40;

        /// <summary>
        /// Not set in the inspector; SetDungeonMode points it at the normal or daily dungeon
        /// slider, and UpdateHealthBar fails until that has happened.
        /// </summary>
        [System.NonSerialized]
        public Slider enemyHealthBarSlider;
        public Slider normalHealthBarSlider;
        public Slider dailyDungeonHealthBarSlider;
        public LocalizedText enemyHealthText;
        public LocalizedText enemyNameText;
        public LocalizedText dpsText;
        /// <summary>
        /// Chosen by SetDungeonMode like enemyHealthBarSlider; StartBossTimer, StopBossTimer and
        /// UpdateBossTimer all need it set.
        /// </summary>
        [System.NonSerialized]
        public Slider bossTimerSlider;
        public Slider dailyBossTimerSlider;
        public Slider normalBossTimerSlider;
        public LocalizedText bossTimerText;
        /// <summary>
        /// Remaining boss seconds, shared by StartBossTimer, ExtendBossTimer and the
        /// UpdateBossTimer coroutine.
        /// </summary>
        private float m_BossTimer;
        public float touchTriggerRadius = 0.5f;
        public LayerMask touchTriggerLayers = 0;
        /// <summary>
        /// Seconds the death animation waits before signalling; Init replaces this default only
        /// when every reference check passes.
        /// </summary>
        private float m_EnemyDeathTime = 0.5f;
        private float m_EnemyDeathTimer;
        public SpriteRenderer backgroundSkyRenderer;
        public SpriteRenderer backgroundGroundRenderer;
        public LocalizedText goldText;
        public IdleAbilityView idleAbilityView;
        public Sprite dailyEnemyIcon;
        public Sprite normalEnemyIcon;
        public Image enemyIcon;
        public LocalizedText battleProgressionText;
        public GameObject currentStageObjectParent;
        public LocalizedText currentStageText;
        public Image currentStageFrame;
        public Button optionsBtn;
        public Button fightBossButton;
        public Button leaveBossButton;
        public GameObject spawnPoint;
        public Animator enemyDeathEffectAnimator;
        private GameObject m_EnemyObj;
        private GameObject m_BossEnemyObj;
        /// <summary>
        /// Pool of spawned enemy objects keyed by the instance ID of the EnemyData each came from.
        /// </summary>
        private Dictionary<int, GameObject> m_EnemyObjList = new Dictionary<int, GameObject>();
        public EffectManager effectManager;
        private Animator m_EnemyAnimator;
        public List<SidekickView> heroViewList = new List<SidekickView>();
        public Animator m_HeroAnimator;
        public Animator bossSceneHeroAnimator;
        public List<string> m_HeroAttackAnimList = new List<string>();
        [SerializeField]
        private CoinEffect m_CoinCollect;
        public StringParticleManager m_StringParticleManager;
        /// <summary>
        /// Position in m_HeroAttackAnimList of the next attack clip to play.
        /// </summary>
        private int m_HeroAttackAnimIndex;
        public Animator bossTextAnimator;
        public GameObject gameplayObjects;
        public Transform bossAnchorTransform;
        public BossSceneView bossSceneView;
       
        /// <summary>
        /// Preallocated so that OverlapCircleNonAlloc in OnTap needs no new array per tap.
        /// </summary>
        private readonly Collider2D[] m_ColliderCache = new Collider2D[m_ColliderCacheSize];

        public delegate void Callback();
        /// <summary>
        /// Invoked by UpdateBossTimer when the countdown runs out.
        /// </summary>
        private Callback m_BossFailedCB;
        public Callback deathAnimFinishedCB;
        public Callback onSpawnRiftCB;
        public Callback onTap;

        public delegate void TriggerLeaveBoss();
        public TriggerLeaveBoss triggerLeaveBoss;
        private Touch[] m_InputTouches;
        /// <summary>
        /// True while PlayDeathAnim is running; CancelNextDeathSignal acts only then.
        /// </summary>
        private bool m_PlayingDeathAnim = false;
        private bool sidekickSelected = false;

        /// <summary>
        /// Checks that required references are assigned, hides the boss timer text and stores the
        /// death time. A missing callback or reference makes it return before storing deathTime, so
        /// the default half second stays. The last three checks set Failed without their own
        /// warning, so only the final error reports them.
        /// </summary>
        public void Init(Callback onBossFailedCB, float deathTime)
        {
            bool Failed = false;

            if (onBossFailedCB != null)
            {
                m_BossFailedCB = onBossFailedCB;
            }
            else
            {
                Failed = true;
                Debug.LogWarning( "No On Boss Failed Callback in Gameplay View" );
            }

            if (null == dpsText)
            {
                Failed = true;
                Debug.LogWarning("No dpsText in Gameplay View");
            }

            if (null == backgroundSkyRenderer)
            {
                Failed = true;
                Debug.LogWarning("No backgroundSkyRenderer in Gameplay View");
            }

            if (null == backgroundGroundRenderer)
            {
                Failed = true;
                Debug.LogWarning("No backgroundGroundRenderer in Gameplay View");
            }

            if (null != bossTimerText)
            {
                bossTimerText.gameObject.SetActive(false);
            }
            else
            {
                Failed = true;
                Debug.LogWarning("No bossTimerText in Gameplay View");
            }

            if(null == effectManager) {
                Failed = true;
                Debug.LogWarning("No effectManager in Gameplay View");
            }

            if (null == optionsBtn)
            {
                Failed = true;
                Debug.LogWarning("No optionsBtn in Gameplay View");
            }

            // ShowHero and HideHero index this list, so exactly 12 entries are required.
            if (heroViewList.Count != 12)
            {
				Failed = true;
				Debug.LogWarning ("there isn't 12 heroes in Gameplay View");
			}

            if (null == bossTextAnimator)
            {
                Failed = true;
            }

			if(null == enemyDeathEffectAnimator)
			{
				Failed = true;
			}

			if(null == m_CoinCollect)
			{
				Failed = true;
			}

            if (Failed)
            {
                Debug.LogError("Gameplay View is missing elements. Check warnings.");
                return;
            }

			m_EnemyDeathTime = deathTime;
        }

        //Note: Reuses the enemies that have the same instance id
        public void SetupEnemies(List<EnemyData> enemyData)
        {
            // Objects are carried into a new dictionary, so IDs absent from enemyData are left
            // behind to be destroyed. For example, with A and B pooled and enemyData [B, C, C], B
            // is reused, one C is spawned and A is destroyed.
            Dictionary<int, GameObject> keptEnemies = new Dictionary<int, GameObject>();

            for (int i = 0; i < enemyData.Count; i++)
            {
                EnemyData data = enemyData[i];
                int instance = data.GetInstanceID();
                // Repeated EnemyData entries map to one shared object.
                if (!keptEnemies.ContainsKey(instance))
                {
                    GameObject enemy;
                    if (!m_EnemyObjList.TryGetValue(instance, out enemy))
                    {
                        // New enemies are tinted by the data's hue and saturation shift and placed
                        // at spawnPoint's origin; reused ones keep their current transform and
                        // active state.
                        enemy = ColorizedVectorSpawner.Spawn(data.model, data.hueShift, data.saturationShift);
                        enemy.hideFlags = HideFlags.DontSave;
                        enemy.name = data.name;
                        enemy.transform.SetParent(spawnPoint.transform, false);
                        enemy.transform.localPosition = Vector3.zero;
                    }
                    
                    keptEnemies.Add(instance, enemy);
                }
            }

            foreach (var kvp in m_EnemyObjList)
            {
                if (!keptEnemies.ContainsKey(kvp.Key))
                {
                    Destroy(kvp.Value);
                }
            }

            m_EnemyObjList = keptEnemies;
        }


        public void SetupFinalBoss(EnemyData data)
        {
            // The previous boss object is destroyed so that only one boss exists at a time.
            Destroy(m_BossEnemyObj);
            m_BossEnemyObj = null;
            GameObject enemyObj = Instantiate(data.model);
            enemyObj.hideFlags = HideFlags.DontSave;
            enemyObj.name = data.model.name;
            // SetParent keeps the world position here, but localPosition and localScale are
            // overwritten from the data right after.
            enemyObj.transform.SetParent(bossAnchorTransform);
            bossSceneView.bossAnimator = enemyObj.GetComponent<Animator>();
            enemyObj.transform.localPosition = data.bossPosition;
            enemyObj.transform.localScale = data.bossScale;
            // The boss starts inactive; SetEnemy with isFinalBoss points m_EnemyObj at it without
            // activating it.
            enemyObj.SetActive(false);
            enemyObj.layer = (int)LayerBitMask.FinalBoss;
            // Passing true includes inactive children, so every descendant is moved to the
            // FinalBoss layer as well.
            enemyObj.GetComponentsInChildren<Transform>(true).ToList().ForEach(x=>x.gameObject.layer = (int)LayerBitMask.FinalBoss);
            m_BossEnemyObj = enemyObj;
        }

        public void SetupBackground(Sprite sky, Sprite ground, Material mat) {
            backgroundSkyRenderer.sprite = sky;
            backgroundSkyRenderer.material = mat;
            backgroundGroundRenderer.sprite = ground;
            backgroundGroundRenderer.material = mat;
        }

        /// <summary>
        /// Hides the previous enemy, then either switches to the final boss and starts the boss
        /// scene intro, or shows a pooled enemy and ends any boss sequence. The animator lookup and
        /// the name and health text apply in both cases.
        /// </summary>
        public void SetEnemy(EnemyViewData enemyViewData, bool isFinalBoss = false)
        {
            if (null != m_EnemyObj) {
                m_EnemyObj.SetActive(false);
            }
            if (isFinalBoss)
            {
                m_EnemyObj = m_BossEnemyObj;
                bossSceneView.StartSequence(BossSceneView.EBossSceenSequence.StageIntro, false);
            }
            else
            {
                // An enemyId missing from the pool falls back to a random pooled enemy, which then
                // gets the given scale and position.
                if (!m_EnemyObjList.TryGetValue(enemyViewData.enemyId, out m_EnemyObj))
                {
                    List<GameObject> values = m_EnemyObjList.Select(m => m.Value).ToList();
                    m_EnemyObj = values[UnityEngine.Random.Range(0, values.Count)];
                }

                m_EnemyObj.transform.localScale = enemyViewData.enemyScale;
                m_EnemyObj.transform.localPosition = enemyViewData.enemyPosition;
                m_EnemyObj.SetActive(true);
                bossSceneView.EndSequence(false);
            }

            m_EnemyAnimator = m_EnemyObj.GetComponent<Animator>();
            if (null == m_EnemyAnimator)
            {
                Debug.LogError("No animator on enemy");
            }

            // The health value is followed by the same placeholder token that UpdateHealthBar
            // appends.
            enemyHealthText.SetTemplateText(enemyViewData.enemyHealth + " $[458]");
            enemyNameText.SetTemplateText(enemyViewData.enemyName);
        }

        /// <summary>
        /// Plays the current attack clip from its start on whichever hero animators are active,
        /// then advances the index.
        /// </summary>
        public void PlayHeroAttack() {
            if (m_HeroAnimator.gameObject.activeSelf)
            {
               m_HeroAnimator.Play(m_HeroAttackAnimList[m_HeroAttackAnimIndex], 0, 0f);
            }
            if (bossSceneHeroAnimator.gameObject.activeSelf)
            {
                bossSceneHeroAnimator.Play(m_HeroAttackAnimList[m_HeroAttackAnimIndex], 0, 0f);
            }

            //if the animation index is at the end of the animation list, restart at the front
            if (((++m_HeroAttackAnimIndex) % m_HeroAttackAnimList.Count) == 0) {
                m_HeroAttackAnimIndex = 0;
            }
        }

        public void PlayEnemyHitReact() {
            // Uses the animator found by the last SetEnemy call.
            if (m_EnemyAnimator.gameObject.activeSelf) {
                m_EnemyAnimator.Play("HitReact", 0, 0f);
            }
        }

        public void PlayEnemyDeath() {
            StartCoroutine(PlayDeathAnim());
        }

        /// <summary>
        /// Selects the slider pair and enemy icon for dungeon or normal mode, and hides both boss
        /// timer sliders until StartBossTimer shows the selected one.
        /// </summary>
        public void SetDungeonMode(bool isDungeon) {
            enemyHealthBarSlider = isDungeon ? dailyDungeonHealthBarSlider : normalHealthBarSlider;
            dailyDungeonHealthBarSlider.gameObject.SetActive(isDungeon);
            normalHealthBarSlider.gameObject.SetActive(!isDungeon);
            enemyIcon.sprite = isDungeon ? dailyEnemyIcon : normalEnemyIcon;
            dailyBossTimerSlider.gameObject.SetActive(false);
            normalBossTimerSlider.gameObject.SetActive(false);
            bossTimerSlider = isDungeon ? dailyBossTimerSlider : normalBossTimerSlider;
        }

        public void UpdateHealthBar(string health, int healthPercentage) {
            enemyHealthBarSlider.value = healthPercentage;
            enemyHealthText.SetTemplateText(health + " $[458]");
        }

        public void UpdateBattleProgression(int battleNum, int totalNum) {
            battleProgressionText.SetTemplateText(battleNum + "/" + totalNum);
        }

        public void SetStageGraphics( bool show)
        {
            currentStageObjectParent.SetActive(show);
        }

        public void SetCurrentStageNumber(int number) {
            currentStageText.SetTemplateText(number.ToString());
        }

        public void SetCurrentStageTextColor(Color textColor) {
            currentStageText.color = textColor;
        }

        public void SetCurrentStageFrameColor(Color targetColor) {
            currentStageFrame.color = targetColor;
        }

        public void SetCoinCollect()
        {
            m_CoinCollect.ResetEffect();
        }

        public void UpdateSoftCurrency(double goldAmount) {
            goldText.SetTemplateText(NumberStringGenerator.GetString(goldAmount));
        }

        /// <summary>
        /// Showing progression also hides both boss buttons, while the fight and leave buttons only
        /// toggle each other and leave the progression text as it is.
        /// </summary>
        public void ShowBattleProgression() {
            fightBossButton.gameObject.SetActive(false);
            leaveBossButton.gameObject.SetActive(false);
            battleProgressionText.gameObject.SetActive(true);
        }

        public void ShowFightBossBtn() {
            fightBossButton.gameObject.SetActive(true);
            leaveBossButton.gameObject.SetActive(false);
        }

        public void ShowLeaveBossBtn() {
            fightBossButton.gameObject.SetActive(false);
            leaveBossButton.gameObject.SetActive(true);
        }

        /// <summary>
        /// Hides the DPS text, shows the selected timer slider with its maximum set to timeLimit
        /// and starts the countdown. The coroutine is started by name so that StopBossTimer can
        /// stop it by the same name.
        /// </summary>
        public void StartBossTimer(float timeLimit) {
            dpsText.gameObject.SetActive(false);
            m_BossTimer = timeLimit;
            bossTimerSlider.gameObject.SetActive(true);
            bossTimerSlider.maxValue = timeLimit;
            bossTimerText.gameObject.SetActive(true);
            StartCoroutine("UpdateBossTimer");
        }

        /// <summary>
        /// Takes effect on a running countdown because UpdateBossTimer reads m_BossTimer each
        /// frame; for example, 12 seconds left plus 5 added gives 17.
        /// </summary>
        public void ExtendBossTimer(float timeAdded) {
            m_BossTimer += timeAdded;
        }

        public void StopBossTimer() {
            bossTimerSlider.gameObject.SetActive(false);
            bossTimerText.gameObject.SetActive(false);
            // If this runs before the countdown reaches zero, m_BossFailedCB is never called.
            StopCoroutine("UpdateBossTimer");
        }

        private IEnumerator UpdateBossTimer() {
            // Decrements by frame time and shows one decimal; the last frame can push the value
            // below zero before the loop exits.
            while (m_BossTimer > 0) {
                m_BossTimer -= Time.deltaTime;
                bossTimerSlider.value = m_BossTimer;
                bossTimerText.SetTemplateText(m_BossTimer.ToString("n1"));
                yield return null;
            }

            //player has failed boss
            m_BossFailedCB();
        }

        /// <summary>
        /// Plays the death clip on the enemy and on the effect animator, waits m_EnemyDeathTime
        /// seconds, then signals deathAnimFinishedCB unless a cancel was requested during playback.
        /// </summary>
        private IEnumerator PlayDeathAnim() {
            m_EnemyDeathTimer = m_EnemyDeathTime;
            m_EnemyAnimator.Play("Death", 0, 0f);
            enemyDeathEffectAnimator.Play("Death", 0, 0f);
            m_PlayingDeathAnim = true;

            Vector3 effectControllerScale = enemyDeathEffectAnimator.gameObject.transform.localScale;
            // Multiplying the current x scale by -1 or 1 with equal odds means each death either
            // mirrors the effect relative to the last one or keeps its facing.
            int randomDirection = UnityEngine.Random.value > 0.5 ? -1 : 1;
            effectControllerScale.x *= randomDirection;
            enemyDeathEffectAnimator.gameObject.transform.localScale = effectControllerScale;

            while (m_EnemyDeathTimer > 0) {
                m_EnemyDeathTimer -= Time.deltaTime;
                yield return null;
            }

            if (deathAnimFinishedCB != null) {
                if (!m_CancelNextDeathSignal) {
                    deathAnimFinishedCB();
                }
                // The cancel flag is cleared only when a callback is assigned; with no callback it
                // stays set.
                m_CancelNextDeathSignal = false;
            }
            m_PlayingDeathAnim = false;
        }

        /// <summary>
        /// pointerID is the index Update found in Input.touches, and GetTouch takes it as that same
        /// index.
        /// </summary>
        private void OnTap( int pointerID )
        {
			Vector2 wp = Vector2.zero;
			
			// Without any touch, the tap point stays at the world origin.
			if(Input.touchCount > 0)
            {
				wp = Camera.main.ScreenToWorldPoint(Input.GetTouch(pointerID).position);
			}

            effectManager.SpawnTapEffect(wp);

            // Colliders within touchTriggerRadius on touchTriggerLayers fill the cache, up to its
            // 40 slots.
            int numColliders = Physics2D.OverlapCircleNonAlloc(wp, touchTriggerRadius, m_ColliderCache, touchTriggerLayers);
            sidekickSelected = false;
            for (int i = 0; i < numColliders; i++)
            {
                // Only the first sidekick collider found fires its trigger, so overlapping
                // sidekicks respond once per tap, while every non-sidekick trigger fires.
                if(m_ColliderCache[i].gameObject.layer == (int)LayerBitMask.Sidekick)
                {
                    if (!sidekickSelected)
                    {
                        sidekickSelected = true;
                        var trigger = m_ColliderCache[i].GetComponent<TouchTrigger>();
                        if (trigger != null)
                        {
                            trigger.Execute();
                        }
                    }
                }
                else
                {
                    var trigger = m_ColliderCache[i].GetComponent<TouchTrigger>();
                    if (trigger != null)
                    {
                        trigger.Execute();
                    }
                }
                // Clearing each used slot drops collider references between taps.
                m_ColliderCache[i] = null;
            }

            if (numColliders > m_ColliderCache.Length)
            {
                numColliders = m_ColliderCache.Length;
            }
			// Every tap, whether it hit anything or not, notifies onTap and plays a hero attack.
			if(onTap != null)
				onTap();
            PlayHeroAttack();
        }

        /// <summary>
        /// Shows the screenspace damage from a tap.
        /// </summary>
        public void ShowTapDamage(double tapDamage, bool isCrit)
        {
            m_StringParticleManager.FireDamageParticle(tapDamage, isCrit);
        }

        public void FireTenTimesGoldParticle()
        {
            m_StringParticleManager.FireBonusGoldParticle();
        }

		/// <summary>
		/// index must be 0 to 11, matching the 12 entries Init requires.
		/// </summary>
		public void ShowHero(int index){
			heroViewList[index].gameObject.SetActive (true);
		}

		public void HideHero(int index){
			heroViewList[index].gameObject.SetActive (false);
		}

        public void ShowBossText(bool isFinalBoss)
        {
            if(isFinalBoss)
            {
                bossTextAnimator.Play("PulseBossText", 0, 0f);
            }
            else
            {
                bossTextAnimator.Play("PulseMiniBossText", 0, 0f);
            }
        }

        /// <summary>
        /// Handles at most one new touch per frame: the first touch that began and is not over a UI
        /// element, checked with its index as the pointer ID.
        /// </summary>
        void Update()
        {
            m_InputTouches = Input.touches;
            for (var i = 0; i < m_InputTouches.Length; i++)
            {
                if (m_InputTouches[i].phase == TouchPhase.Began && !UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(i))
                {
                    OnTap(i);
                    break;
                }
            }
        }

		//guarantees that the death anim callback won't get sent during the next death anim play back
		private bool m_CancelNextDeathSignal = false;
		/// <summary>
		/// Sets the flag only while a death animation is running, so it suppresses that playback's
		/// callback; calling it at any other time does nothing.
		/// </summary>
		public void CancelNextDeathSignal(){
			if (m_PlayingDeathAnim)
				m_CancelNextDeathSignal = true;
		}

        /// <summary>
        /// Starts the same StageIntro sequence as the final boss path of SetEnemy, but with the
        /// second argument true instead of false.
        /// </summary>
        public void StartLeaveBossSequence() {
            bossSceneView.StartSequence(BossSceneView.EBossSceenSequence.StageIntro, true);
        }
    }
}
