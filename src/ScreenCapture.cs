/*
 * Renders a camera view into a temporary RenderTexture and can copy it into a Texture2D or a
 * centred Sprite. The texture takes the reference canvas's rect size, or the screen size when no
 * canvas is set. With UI, Camera.main renders into it. Without UI, a throwaway camera copying the
 * main camera's clear, projection and transform settings renders and is then destroyed.
 * CaptureTexture2D releases the texture after copying; a direct Capture call leaves the release to
 * the caller. ShowObj toggles the objects in List_hideObj.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 截图（生成的texture大小为参考画布大小，没有参考画布时为屏幕大小）
/// </summary>
public class ScreenCapture : MonoBehaviour
{
    private RenderTexture _rt;
    //CanvasScaler参考画布尺寸，最好指定此画布，有时候参考画布和截取的不是同一个画布
    public CanvasScaler referenceCanvas;

    public RectTransform trans;//想要截取ui的位置
    int CapWidth;
    int CapHeight;

    //记录所有的隐藏对象
    public List<GameObject> List_hideObj = new List<GameObject>();

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Init()
    {
    }

    /// <summary>
    /// 截图
    /// ps:工作原理，摄像机拍摄场景，渲染到RenderTexture上，这个RenderTexture的长宽是画布的长宽。
    /// </summary>
    public RenderTexture Capture(bool _haveUI)
    {
        if (referenceCanvas)
        {
            // Canvas rect sizes are truncated to ints; a 1080 by 1920 reference rect gives a 1080
            // by 1920 texture with a 16-bit depth buffer.
            _rt = RenderTexture.GetTemporary((int)referenceCanvas.transform.GetComponent<RectTransform>().rect.width,
                (int)referenceCanvas.transform.GetComponent<RectTransform>().rect.height,
            16, RenderTextureFormat.ARGB32);
        }
        else
        {
            _rt = RenderTexture.GetTemporary(Screen.width,
                Screen.height, 16, RenderTextureFormat.ARGB32);
        }

        _rt.autoGenerateMips = false;

        if (_haveUI)
        {
            //camera渲染带ui的圈图像
            Camera.main.targetTexture = _rt;
            Camera.main.Render();
            // Clearing targetTexture makes the main camera draw to the screen again.
            Camera.main.targetTexture = null;
        }
        else
        {
            //new创建一个camera
            GameObject _obj = new GameObject();
            //添加camera脚本
            Camera _cam = _obj.AddComponent<Camera>();
            //相机赋值
            _cam.clearFlags = Camera.main.clearFlags;
            _cam.backgroundColor = Camera.main.backgroundColor;
            //相机投影赋值
            _cam.orthographic = Camera.main.orthographic;
            _cam.orthographicSize = Camera.main.orthographicSize;
            _cam.fieldOfView = Camera.main.fieldOfView;

            _cam.transform.position = Camera.main.transform.position;
            _cam.transform.rotation = Camera.main.transform.rotation;
            //渲染到临时rt
            _cam.targetTexture = _rt;

            _cam.Render();
            _cam.targetTexture = null;
            // The temporary camera is used for one render only.
            Destroy(_obj);
        }

        MyUtil.Log("材质大小是： x" + _rt.width + "  ,y " + _rt.height);
        if (referenceCanvas)
        {
            MyUtil.Log("屏幕大小是：宽：" + (int)referenceCanvas.transform.GetComponent<RectTransform>().rect.width + "高" + (int)referenceCanvas.transform.GetComponent<RectTransform>().rect.height);
        }
        return _rt;
    }

    /// <summary>
    /// 生成texture2D
    /// </summary>
    public Texture2D CaptureTexture2D(bool haveUI)
    {
        Texture2D tex = getTexture2d(Capture(haveUI));
        //拷贝完释放临时rt
        RenderTexture.active = null;
        // _rt is the texture Capture just stored. Deactivating it before release keeps the freed
        // texture from staying bound as the active target.
        RenderTexture.ReleaseTemporary(_rt);
        return tex;
    }

    /// <summary>
    /// Render对象texture2d的格式
    /// </summary>
    public Texture2D getTexture2d(RenderTexture renderT)
    {
        if (renderT == null)
        {
            return null;
        }
        int width = renderT.width;
        int height = renderT.height;
        //生成Texture2D格式的picture
        //拷贝格式为ARGB32
        Texture2D pictureTex = new Texture2D(width, height, TextureFormat.ARGB32, false);
        // ReadPixels copies from the active RenderTexture, here the whole area. Apply uploads the
        // pixels. The texture is left active, so CaptureTexture2D resets it.
        RenderTexture.active = renderT;
        //开始拷贝
        pictureTex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        pictureTex.Apply();
        MyUtil.Log("renderT.width" + renderT.width + "renderT.height" + renderT.height);
        return pictureTex;
    }

    /// <summary>
    /// 转精灵
    /// </summary>
    public Sprite CaptureSprite(bool haveUI)
    {
        Texture2D tex = CaptureTexture2D(haveUI);
        // The pivot is the centre, at (0.5, 0.5).
        Sprite picSprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.one * 0.5f);
        return picSprite;
    }

    public void ShowObj(bool show)
    {
        for (int i = 0; i < List_hideObj.Count; i++)
        {
            List_hideObj[i].SetActive(show);
        }
        if (show)
        {
            // The list is emptied only when showing, so a hide followed by a show restores exactly
            // the collected objects once.
            List_hideObj.Clear();
        }
    }

    public Sprite CaptureSprite(Texture2D tex)
    {
        Sprite picSprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.one * 0.5f);
        return picSprite;
    }
}
