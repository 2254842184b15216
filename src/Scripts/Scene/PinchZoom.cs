/*
 * Lets the player pinch to zoom and drag to pan the main camera, and moves it to a point over half
 * a second on request. Update and the Pan coroutine pass the camera through Clamp after every
 * move, which keeps the view inside the area seen at the largest size. The static methods act on
 * the single Instance, and Reset and PanToPosition stop any running pan first, so an old pan
 * cannot keep moving the camera.
 */
using System.Collections;
using GameKit.MonoBehaviour;
using UnityEngine;

namespace Scripts.Scene
{
    /// <summary>
    /// Zooms the main camera with a pinch and pans it with a drag. The view at orthographic size 8
    /// centred on the origin shows the whole scene, and the camera never leaves it.
    /// </summary>
    public class PinchZoom : MonoBehaviourSingleton<PinchZoom>
    {
        private const float maxSize = 8f;
        private const float minSize = 3f;
        private Vector3 dragOrigin;

        public static void Reset()
        {
            Instance.StopAllCoroutines();
            var camera = Camera.main;
            camera.orthographicSize = maxSize;
            camera.transform.position = new Vector3(0f, 0f, camera.transform.position.z);
        }

        public static void SetIsEnabled(bool isEnabled)
        {
            Instance.enabled = isEnabled;
        }

        public static void PanToPosition(Vector3 position)
        {
            Instance.StopAllCoroutines();
            Instance.StartCoroutine(Instance.Pan(position, 0.5f));
        }

        public void Update()
        {
            var camera = Camera.main;
            if (Input.touchCount == 2)
            {
                var touch0 = Input.GetTouch(0);
                var touch1 = Input.GetTouch(1);
                // The distance between the fingers a frame ago is rebuilt by taking this frame's
                // movement off each touch.
                var previous = (touch0.position - touch0.deltaPosition - (touch1.position - touch1.deltaPosition)).magnitude;
                var current = (touch0.position - touch1.position).magnitude;
                // The size scales by old over new distance: spreading from 100 to 200 pixels at
                // size 8 gives 4, and anything outside 3 to 8 is clamped.
                camera.orthographicSize = Mathf.Clamp(camera.orthographicSize*previous/current, minSize, maxSize);
            }
            else if (Input.GetMouseButtonDown(0))
            {
                dragOrigin = camera.ScreenToWorldPoint(Input.mousePosition);
            }
            else if (Input.GetMouseButton(0))
            {
                // Keeps the world point first touched under the finger.
                camera.transform.position += dragOrigin - camera.ScreenToWorldPoint(Input.mousePosition);
            }
            // This runs every frame, also after a zoom out, because a larger size shrinks how far
            // the centre may sit from the origin.
            Clamp(camera);
        }

        private IEnumerator Pan(Vector3 position, float duration)
        {
            var camera = Camera.main;
            var from = camera.transform.position;
            var to = new Vector3(position.x, position.y, from.z);
            var t = 0f;
            while (t <= 1)
            {
                t += Time.deltaTime/duration;
                // Because t is clamped, the last step lands exactly on the target.
                camera.transform.position = Vector3.Lerp(from, to, Mathf.SmoothStep(0, 1, Mathf.Clamp(t, 0, 1)));
                Clamp(camera);
                yield return null;
            }
        }

        private static void Clamp(Camera camera)
        {
            // A view of half-height s fits inside the full view of half-height 8 while its centre
            // stays within 8 - s of the origin. At size 5 with aspect 1.5, y stays within ±3 and x
            // within ±4.5.
            var height = maxSize - camera.orthographicSize;
            var width = height*camera.aspect;
            var position = camera.transform.position;
            camera.transform.position = new Vector3(Mathf.Clamp(position.x, -width, width),
                Mathf.Clamp(position.y, -height, height), position.z);
        }
    }
}
