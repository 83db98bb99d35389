using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Setting url loads that sprite from Resources into the Image beside it
/// </summary>
public class DynamicAsset : MonoBehaviour
{
    private string _url;

    public string url
    {
        get { return _url; }
        set
        {
            _url = value;
            // "SHAKE5015/.../x.png" -> Resources path "SHAKE5015/.../x"
            string path = value;
            int dot = path.LastIndexOf('.');
            if (dot > path.LastIndexOf('/'))
            {
                path = path.Substring(0, dot);
            }
            Sprite sprite = Resources.Load<Sprite>(path);
            if (sprite == null)
            {
                Debug.LogWarning("DynamicAsset: no sprite at " + path);
            }
            GetComponent<Image>().sprite = sprite;
        }
    }
}
