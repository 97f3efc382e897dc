using GarnoNo;
using UnityEngine;

public class ScreenSizeHandler : RGMonoBehaviour
{
    [SerializeField]
    private RectTransform mainCanvas;
    // Start is called before the first frame update
    void Start()
    {
        Vector2 canvasSize = mainCanvas.rect.size;

        Debug.Log("Size Delta " + canvasSize);
        if (canvasSize.y > 1024) {
            var realCanvasSizeDeltaY = canvasSize.y - 1024;

            rectTransform.offsetMax = new Vector2(0, -(realCanvasSizeDeltaY/2));
            rectTransform.offsetMin = new Vector2(0, realCanvasSizeDeltaY/2);
        }
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
