/*
 * Fits the attached camera's orthographic view to its aspect ratio, on enable and also in the
 * editor, by moving the half-height linearly between a value for 9:16 and a value for 3:4;
 * disabling restores Unity's default projection.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class BkgAutoSizing : MonoBehaviour {

	private const float k_AspectRatioFor3_4 = 3f / 4f;
	private const float k_AspectRatioFor9_16 = 9f / 16f;

	private Camera m_Camera;
	public float orthoSizeFor34 = 5.95f;
	public float orthoSizeFor69 = 6.67f;

	void OnEnable() {
		m_Camera = GetComponent<Camera>();
		SetOrthoGraphapicSize();
	}

	void OnDisable() {
		m_Camera.ResetProjectionMatrix();
		m_Camera = null;
	}

	void SetOrthoGraphapicSize() {

		var _diff = (orthoSizeFor34 - orthoSizeFor69) / (k_AspectRatioFor3_4 - k_AspectRatioFor9_16);

		// With the defaults the slope is (5.95 - 6.67) / (0.75 - 0.5625) = -3.84, so aspect 0.5625
		// gives 6.67, 0.75 gives 5.95 and 1.0 gives about 4.99.
		var _cameraOrthosize = orthoSizeFor69 + _diff * (m_Camera.aspect - k_AspectRatioFor9_16);
		var _cameraOrthoWidth = _cameraOrthosize * m_Camera.aspect;

		m_Camera.projectionMatrix = Matrix4x4.Ortho(-_cameraOrthoWidth, _cameraOrthoWidth, -_cameraOrthosize, _cameraOrthosize,
			m_Camera.nearClipPlane, m_Camera.farClipPlane);
	}
}
