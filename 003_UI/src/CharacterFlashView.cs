/*
 * Gives every SVGRenderer under this object one shared copy of the atlas opaque gradient material,
 * using the flash shader, and animates that material's "_Intensity" along a curve each time
 * TriggerFlash is called. Awake caches the shader property IDs, which OnEnable and Update then
 * use. OnEnable builds the material and hands it to the child renderers. Update moves the
 * intensity while the timer is below m_Duration. OnDisable hands the renderers back and destroys
 * the material.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using SVGImporter;

public class CharacterFlashView : MonoBehaviour
{
    [SerializeField]
    public Shader m_FlashShader;
    [SerializeField]
    public Color m_FlashColor;
    [SerializeField]
    public AnimationCurve m_FlashCurve;
    [SerializeField]
    public float m_Duration;

    [System.NonSerialized]
    private float m_Timer;
    [System.NonSerialized]
    private Material m_FlashMaterial;
    [System.NonSerialized]
    private int m_FlashLevelParameter;
    [System.NonSerialized]
    private int m_FlashColorParameter;
    [System.NonSerialized]
    private List<SVGRenderer> m_RendererList = new List<SVGRenderer>();

    /// <summary>
    /// Setting the timer to zero makes Update play the curve from its start. A call made during a
    /// flash restarts it.
    /// </summary>
    public void TriggerFlash()
    {
        m_Timer = 0.0f;
    }

    private void Awake()
    {
        m_FlashLevelParameter = Shader.PropertyToID( "_Intensity" );
        m_FlashColorParameter = Shader.PropertyToID( "_AddColor" );
    }

    private void Reset()
    {
        m_FlashColor = Color.white;
        // The default curve runs from 1 at time 0 down to 0 at time 1, so a flash starts at full
        // strength and fades out.
        m_FlashCurve = AnimationCurve.EaseInOut(0.0f, 1.0f, 1.0f, 0.0f);
        m_Duration = 0.5f;
    }

    private void OnEnable()
    {
        // An infinite timer keeps Update's timer check false, so nothing animates until the first
        // TriggerFlash.
        m_Timer = float.PositiveInfinity;

        Material gradientMaterial = SVGAtlas.Instance.opaqueGradient;

        m_FlashMaterial = new Material( gradientMaterial );
        m_FlashMaterial.hideFlags = HideFlags.DontSave;
        m_FlashMaterial.name = "Character Flash Material";
        m_FlashMaterial.shader = m_FlashShader;

        // Intensity starts at zero so the renderers look normal until a flash is triggered.
        m_FlashMaterial.SetFloat( m_FlashLevelParameter, 0.0f );
        m_FlashMaterial.SetColor( m_FlashColorParameter, m_FlashColor );

        // This overload fills m_RendererList and includes inactive children, so hidden parts also
        // get the flash material.
        GetComponentsInChildren<SVGRenderer>( true, m_RendererList );
        for( int i = 0; i < m_RendererList.Count; ++i )
        {
            m_RendererList[i].opaqueMaterial = m_FlashMaterial;
        }
    }

    private void OnDisable()
    {
        // The renderers go back to the atlas material before the flash material is destroyed.
        for( int i = 0; i < m_RendererList.Count; ++i )
        {
            m_RendererList[i].opaqueMaterial = null;
        }
        m_RendererList.Clear();

        if( m_FlashMaterial != null )
        {
            Object.Destroy( m_FlashMaterial );
            m_FlashMaterial = null;
        }
    }

    private void Update()
    {
        if( m_Timer < m_Duration )
        {
            m_Timer += Time.deltaTime;
            // The clamp stops overshoot on the last frame. With m_Duration 0.5 and the timer
            // reaching 0.6, 1.2 becomes 1, so the curve's end value (0 for the default curve) is
            // the last one written.
            float timeNormalized = Mathf.Clamp01( m_Timer / m_Duration );

            float level = m_FlashCurve.Evaluate( timeNormalized );
            m_FlashMaterial.SetFloat( m_FlashLevelParameter, level );
            m_FlashMaterial.SetColor( m_FlashColorParameter, m_FlashColor );
        }
    }
}
