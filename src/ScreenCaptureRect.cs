/*
 * Captures a screen rectangle showing only chosen objects and measures how much of it is still
 * covered. Capture moves every target tree onto the food layer, renders renderCamera into a
 * screen-sized texture cleared to transparent, reads a rectangle, then restores the original
 * layers. The rectangle comes from two marker children of m_camereZone, or from a box centred on
 * this object's screen position. The texture is also pushed to the output sprites and painters,
 * whose scale is adjusted once per target set; the previous capture's texture and sprites are
 * destroyed. CaculateTransparentPercent counts opaque pixels against a per-key baseline.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Rect 截图 
/// </summary>
[ExecuteInEditMode()]
public class ScreenCaptureRect : MonoBehaviour
{
	public Vector2 captureOffset = Vector2.zero;
	/// <summary>
	/// Multiplied by 100 in CaptureToOutputs to give the box size in screen pixels, so 0.5 gives 50 px.
	/// </summary>
	public Vector2 captureSize = new Vector2(0.5f, 0.5f); //单位米
	public Camera renderCamera;
	public GameObject m_camereZone;
    public string screenShotLayer = "food";

    public RenderTexturePainter outPutPainter;			   //speed optimization for drawing it to a quad.
	public SpriteRenderer outPutSprite;			   //speed optimization for drawing it to something in worldspace
    public RenderTexturePainter[] outPutPainters;          //speed optimization for drawing it to a quad.
    public SpriteRenderer[] outPutSprites;          //speed optimization for drawing it to something in worldspace
    protected SpriteRenderer defaultRender;


	public Transform[] captureList;
    /// <summary>
    /// Set after the first CaptureToOutputs so output objects are rescaled only once; ClearAllCaptureTarget
    /// resets it.
    /// </summary>
    bool scaleOnce;

	protected List<Transform> _captureList = new List<Transform>();
	protected List<int> _captureListLayer = new List<int>();

	/// <summary>
	/// Baseline count of covered pixels per key, stored by the first CaculateTransparentPercent
	/// call for that key.
	/// </summary>
	protected Dictionary<string, int> _alphaDic = new Dictionary<string, int>();

	/// <summary>
	/// The last capture's texture and sprites, destroyed when the next capture replaces them.
	/// </summary>
	protected List<Object> _lastCapture = new List<Object>();

	void Start()
	{
		if(captureList != null)
		{
			// Copies the inspector array so adding and clearing targets works on a resizable list.
			_captureList = captureList.ToList();
		}
	}

    public void AddCaptureTarget(Transform target)
    {
        _captureList.Add(target);
    }

    public void ClearAllCaptureTarget()
    {
        scaleOnce = false;
        _captureList.Clear();
    }

    //截屏
    public Texture2D Capture()
	{
		// With no targets, no capture is taken and the result is null.
		if(_captureList.Count == 0)
		{
			return null;
		}
		_captureListLayer.Clear();
		for(var i = 0; i < _captureList.Count; i ++)
		{
			var target = _captureList[i];
			// Each object's original layer is saved in tree order so the restore loop can match them by index.
			foreach (Transform t in target.GetComponentsInChildren<Transform>(true))
			{
				_captureListLayer.Add(t.gameObject.layer);
			}
			setLayer(target, LayerMask.NameToLayer("food"));
		}
        Texture2D ret = CaptureToOutputs();


        int n = 0;
        for (int i = 0; i < _captureList.Count; i++)
        {
            var target = _captureList[i];
            foreach (Transform t in target.GetComponentsInChildren<Transform>(true))
            {
                t.gameObject.layer = _captureListLayer[n++];
            }
        }
        return ret;
    }

    //根据截屏后不为透明的像素来统计其比例
    public float CaculateTransparentPercent(string key)
    {
        Texture2D pic = Capture();
        Color[] pixs = pic.GetPixels();
        int alphaCount = 0;
        for (int i = 0; i < pixs.Length; i++)
        {
            Color color = pixs[i];
            // The background is cleared to alpha 0, so any pixel with alpha above 0.001 counts as
            // covered.
            if (color.a > 0.001f)
            {
                alphaCount++;
            }
        }
        // The first call per key stores the baseline and returns 1. Later calls return the ratio:
        // with a baseline of 2000 and 500 now, the result is 0.25. A baseline of 0 makes the float
        // division give infinity or NaN.
        if (!_alphaDic.ContainsKey(key))
        {
            _alphaDic[key] = alphaCount;
            Debug.Log("alphaCount: " + alphaCount);
            return 1;
        }
        Debug.Log("alphaCount: " + alphaCount);
        return (float)alphaCount / (float)(_alphaDic[key]);
    }

    public void ClearTransparentPercent(string key)
    {
        _alphaDic.Remove(key);
    }

    public void ClearAllTransparentPercent()
    {
        _alphaDic.Clear();
        _alphaDic = new Dictionary<string, int>();
    }

    /// <summary>
    /// Recursively sets the layer on a whole subtree; each child is assigned in the loop and again
    /// at the start of its own call.
    /// </summary>
    void setLayer(Transform parent, int index)
    {
        parent.gameObject.layer = index;
        for(int i =0; i < parent.childCount; i++)
        {
            var tar = parent.GetChild(i);
            tar.gameObject.layer = index;
            setLayer(tar, index);
        }
    }



    Texture2D CaptureToOutputs()
    {
        Vector2 realSize = captureSize * 100;
        Rect rect = new Rect(0, 0, Screen.width, Screen.height);
        if (m_camereZone && m_camereZone.activeSelf)
        {
            // Marker children give the corners. For example, a top-left marker at screen (100,
            // 600) and a bottom-right marker at (500, 200) give a rectangle at x 100, y 200, sized
            // 400 × 400, since screen y grows upward.
            var ltPos = m_camereZone.transform.GetChild(0).position;
            var rbPos = m_camereZone.transform.GetChild(1).position;
            ltPos = renderCamera.WorldToScreenPoint(ltPos);
            rbPos = renderCamera.WorldToScreenPoint(rbPos);
            rect.x = ltPos.x;
            rect.y = rbPos.y;
            rect.width = rbPos.x - ltPos.x;
            rect.height = ltPos.y - rbPos.y;
        }
        else
        {
            var screenPos = renderCamera.WorldToScreenPoint(transform.position);
            // With this object at screen (400, 300), the default size and no offset, the rectangle
            // is x 375, y 275, 50 × 50.
            rect.x = screenPos.x - realSize.x / 2 + captureOffset.x;
            rect.y = screenPos.y - realSize.y / 2 + captureOffset.y;
            rect.size = realSize;
        }

        Texture2D tex = CaptureCamera(renderCamera, rect);
        foreach (var item in _lastCapture)
        {
            Destroy(item);
        }
        _lastCapture.Clear();
        _lastCapture.Add(tex);

        if (outPutSprites != null)
        {
            // Creates a new sprite each call, with a centred pivot and 100 pixels per unit.
            Sprite sprite = Sprite.Create(tex,
                      new Rect(0, 0, tex.width, tex.height), Vector2.one * 0.5f, 100);
            _lastCapture.Add(sprite);
            // The rescale multiplies the current scale, so repeating it would compound on every
            // capture; scaleOnce limits it to the first capture after a reset.
            foreach (var item in outPutSprites)
            {
                item.sprite = sprite;
                if (!scaleOnce)
                {
                    var scale = item.transform.localScale;
                    scale.x *= Native2dScreenUtil.GetScreenWidth() * 100 / Screen.width;
                    scale.y *= Native2dScreenUtil.GetScreenHeight() * 100 / Screen.height;
                    item.transform.localScale = scale;
                }
            }
        }

        if (outPutSprite != null)
        {
            Sprite sprite = Sprite.Create(tex,
                      new Rect(0, 0, tex.width, tex.height), Vector2.one * 0.5f, 100);
            _lastCapture.Add(sprite);
            outPutSprite.sprite = sprite;
            if (!scaleOnce)
            {
                var scale = outPutSprite.transform.localScale;
                scale.x *= Native2dScreenUtil.GetScreenWidth() * 100 / Screen.width;
                scale.y *= Native2dScreenUtil.GetScreenHeight() * 100 / Screen.height;

                outPutSprite.transform.localScale = scale;
            }
        }


        if (outPutPainters != null)
        {
            foreach (var item in outPutPainters)
            {
                item.sourceTexture = tex;
                if (!scaleOnce)
                {
                    var scale = item.transform.localScale;
                    scale.x *= Native2dScreenUtil.GetScreenWidth() * 100 / Screen.width;
                    scale.y *= Native2dScreenUtil.GetScreenHeight() * 100 / Screen.height;
                    item.transform.localScale = scale;
                }
            }
        }
        if (outPutPainter != null)
        {
            outPutPainter.sourceTexture = tex;
            if (!scaleOnce)
            {
                var scale = outPutPainter.transform.localScale;
                scale.x *= Native2dScreenUtil.GetScreenWidth() * 100 / Screen.width;
                scale.y *= Native2dScreenUtil.GetScreenHeight() * 100 / Screen.height;
                outPutPainter.transform.localScale = scale;
            }
        }
        scaleOnce = true;
        return tex;
    }




    //仅在这种摆放方式下可用  自定义分辨率似乎有问题
    Texture2D CaptureCamera(Camera camera,Rect rect)
	{
        var screenSize = new Rect();
        screenSize.size = new Vector2(Screen.width, Screen.height);

        RenderTexture renderTexture = new RenderTexture((int)screenSize.width, (int)screenSize.height, 0);

        Graphics.SetRenderTarget(renderTexture);
        // Clears to transparent white so areas the camera draws nothing on keep alpha 0 for the
        // pixel count.
        GL.Clear(true, true, new Color(1,1,1,0));

        RenderTexture.active = null;

        camera.targetTexture = renderTexture;
        camera.Render();

        // ReadPixels reads from the active render texture, and because that texture is
        // screen-sized, the screen-space rectangle from CaptureToOutputs applies directly.
        RenderTexture.active = renderTexture;
        Texture2D screenShot = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGBA32 , false);
        screenShot.ReadPixels(rect, 0, 0, false);
        screenShot.Compress(false);
        screenShot.Apply();


        // Detaches the camera and the active target before destroying the render texture, so
        // neither refers to a destroyed object.
        camera.targetTexture = null;
        RenderTexture.active = null;

        DestroyImmediate(renderTexture);
        return screenShot;
	}
	/// <summary>
	/// Reads from whatever render target is currently active, without rendering a camera first.
	/// </summary>
	Texture2D Capture(Rect rect)
	{
		Texture2D tex = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGBA32, false);
		tex.ReadPixels(rect, 0, 0, false);
		tex.Apply();
		return tex;
	}
}
