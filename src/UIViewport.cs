/*
 * In play mode and in the editor, projects two world anchors through a source camera every late
 * update and sets this camera's normalized viewport rect and orthographic size, so it renders into
 * that screen region.
 */
using UnityEngine;

/// <summary>
/// Attaching this script to a camera lets you control the viewport rectangle by specifying top-left and bottom-right anchors.
/// </summary>

[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
public class UIViewport : MonoBehaviour
{
    public Camera sourceCamera;
    public Transform topLeft;
    public Transform bottomRight;
    public float fullSize = 1f;

    Camera mCam;

    void Start ()
    {
        mCam = GetComponent<Camera>();
        if (sourceCamera == null) sourceCamera = Camera.main;
    }

    void LateUpdate ()
    {
        if (topLeft != null && bottomRight != null)
        {
            Vector3 tl = sourceCamera.WorldToScreenPoint(topLeft.position);
            Vector3 br = sourceCamera.WorldToScreenPoint(bottomRight.position);

            // With a 1000x500 screen, tl (100,400) and br (300,100) give x 0.1, y 0.2, width 0.2
            // and height 0.6.
            Rect rect = new Rect(
                tl.x / Screen.width,
                br.y / Screen.height,
                (br.x - tl.x) / Screen.width,
                (tl.y - br.y) / Screen.height);

            // Height 0.6 with fullSize 1 gives orthographic size 0.6.
            float size = fullSize * rect.height;

            if (rect != mCam.rect) mCam.rect = rect;
            if (mCam.orthographicSize != size) mCam.orthographicSize = size;
        }
    }
}
