using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
namespace GarnoNo.Popup
{
    public class BlurOnce : MonoBehaviour
    {
        [SerializeField] private List<Camera> cameraList;
        [SerializeField] private RawImage image;
        [SerializeField] private Material material;

        private WaitForSeconds waitTime = new WaitForSeconds(0.3f);
        private WaitForEndOfFrame frameEnd = new WaitForEndOfFrame();
        private Texture2D screenshot;

        public void OnEnable()
        {
            image.enabled = false;
            StartCoroutine(nameof(TakeScreenShot));
        }

        protected IEnumerator TakeScreenShot()
        {
            yield return new WaitForSeconds(0.1f);
            yield return frameEnd;
            int screenHeight = (int)(Screen.height * 0.5f);
            int screenWidth = (int)(Screen.width * 0.5f);

            // Create a render texture at half the screen size
            RenderTexture target = RenderTexture.GetTemporary(screenWidth, screenHeight, 24);
            target.MarkRestoreExpected(); // Render can read old camera content once

            // Render all cameras
            cameraList = cameraList.OrderBy(p => p.depth).ToList();
            for (int i = 0; i < cameraList.Count; i++)
            {
                cameraList[i].targetTexture = target;
                cameraList[i].Render();
            }
            // Blur the image
            Graphics.Blit(null, target, material);

            // Create a persistent texture and store it in the image
            Destroy(screenshot);
            screenshot = new Texture2D(screenWidth, screenHeight, TextureFormat.RGB24, false);
            screenshot.ReadPixels(new Rect(0, 0, screenWidth, screenHeight), 0, 0);
            screenshot.Apply();
            image.texture = screenshot;
            image.enabled = true;

            // Restore the camera and release the render texture
            for (int i = 0; i < cameraList.Count; i++)
            {
                cameraList[i].targetTexture = null;
            }

            RenderTexture.active = null;
            RenderTexture.ReleaseTemporary(target);

            //Wait for the other popups/panels to animate, so we user won't see them
            yield return waitTime;

            for (int i = 0; i < cameraList.Count; i++)
            {
                cameraList[i].enabled = false;
            }
        }

        private void OnDisable()
        {
            StopCoroutine(nameof(TakeScreenShot));
            for (int i = 0; i < cameraList.Count; i++)
            {
                if (cameraList[i] != null)
                    cameraList[i].enabled = true;
            }
        }
    }
}
