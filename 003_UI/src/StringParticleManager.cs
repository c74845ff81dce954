/*
 * Turns numbers and a localized string into floating text particles through the
 * StringParticleAnimator on the same object. Each kind gets its own screen position and entry
 * index: 0 for damage, 1 for crits, 2 for coins and 3 for bonus gold. Start caches the animator,
 * so any Fire call made before Start has nothing to fire through.
 */
using UnityEngine;
using System;
using UnityEngine.Serialization;
using HfxLocalization.UI;

[RequireComponent(typeof(StringParticleAnimator))]
public class StringParticleManager : MonoBehaviour
{
    [SerializeField][FormerlySerializedAs("m_DamageParticleSpawnLocation")][Tooltip("Spawn location in screen relative space (left = 0, right = 1)")] public Vector2 damageParticleSpawnLocation;
    [SerializeField][FormerlySerializedAs("m_CoinParticleSpawnOffset")] public Vector2 coinParticleSpawnOffset;
    [NonSerialized] private StringParticleAnimator m_StringParticleAnim;

    [Tooltip("Random spread in pixel space.")]
    public Vector2 damageParticleRandomSpread = new Vector2(20.0f, 20.0f);

    public string bonusGoldLocString;
    public Vector2 bonusGoldLocation;

    public void Start()
    {
        m_StringParticleAnim = GetComponent<StringParticleAnimator>();
    }

    public void FireDamageParticle(double damage, bool isCrit)
    {
        int damageEntryIndex = isCrit ? 1 : 0;
        Vector2 randomOffset = new Vector2(UnityEngine.Random.Range(-damageParticleRandomSpread.x, damageParticleRandomSpread.x), UnityEngine.Random.Range(-damageParticleRandomSpread.y, damageParticleRandomSpread.y));
        // The spawn location is a fraction of the screen. On a 1920x1080 screen, (0.5, 0.25) gives
        // (960, 270), and the random offset of up to ±20 pixels per axis is added after that.
        Vector2 actualSpawnPosition = Vector2.Scale(new Vector2(Screen.width, Screen.height), damageParticleSpawnLocation);
        Vector2 spawnPositionWithOffset = actualSpawnPosition + randomOffset;
        m_StringParticleAnim.FireParticle(NumberStringGenerator.GetString(damage), spawnPositionWithOffset, damageEntryIndex);
    }

    public void FireBonusGoldParticle()
    {
        // bonusGoldLocation is also a fraction of the screen size. Placeholders in the string are
        // expanded before it is shown.
        m_StringParticleAnim.FireParticle(TextLocalizationHelper.ExpandLocPlaceholders(bonusGoldLocString), Vector2.Scale(new Vector2(Screen.width, Screen.height), bonusGoldLocation), 3);
    }

    public void FireCoinParticle(double value, Vector2 coinPosition)
    {
        // coinPosition is in screen pixels, as CollectableManagerView passes it from
        // WorldToScreenPoint, and the fixed pixel offset is added to it.
        m_StringParticleAnim.FireParticle(NumberStringGenerator.GetString(value), coinPosition + coinParticleSpawnOffset, 2);
    }
}
