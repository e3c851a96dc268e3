/*
 * Singleton that holds the registered tooltip panels and keeps at most one of them open. Each
 * frame it moves a 2D range sensor to the mouse and closes the open tooltip when the sensor
 * detects nothing. Callers open a tooltip by id with Open and then push its content with SendData.
 */
using System.Collections.Generic;
using SensorToolkit;
using UnityEngine;
using UnityEngine.InputSystem;

namespace JALMEFEN.UI.Tooltip
{
    public class TooltipManager : MonoBehaviour
    {
        public static TooltipManager Instance;
        public List<TooltipController> tooltips;
        public Canvas canvas;
        public Camera camera;
        public RangeSensor2D sensorPrefab;

        public TooltipController current;
        private RangeSensor2D _sensor;
        private bool TooltipActive => current != null;

        private void Awake()
        {
            Instance = this;
            _sensor = Instantiate(sensorPrefab, canvas.transform);
        }

        private void Update()
        {
            if (Mouse.current == null)
            {
                Close();
                return;
            }

            // Overlay canvases work in screen pixels, so the mouse position is used directly;
            // other render modes convert it to world space through the camera.
            _sensor.transform.position = canvas.renderMode == RenderMode.ScreenSpaceOverlay ? (Vector3)Mouse.current.position.ReadValue() : camera.ScreenToWorldPoint(Mouse.current.position.ReadValue());
            _sensor.Pulse();
            if (_sensor.DetectedObjects.Count <= 0 && TooltipActive)
                Close();
        }

        public void Open(string id, RectTransform rt)
        {
            var tooltip = tooltips.Find(t => t.id.Equals(id));
            // Unknown ids and panels that are inactive in the hierarchy are ignored, and any open
            // tooltip stays as it is.
            if (tooltip == null || !tooltip.gameObject.activeInHierarchy)
                return;

            // já tem tooltip aberto então fecha ele
            if (TooltipActive) Close();

            current = tooltip;

            current.Open(rt);
        }
        
        public void SendData<T>(T data)
        {
            // Data is dropped unless a tooltip is open, so Open has to come before SendData.
            if (!TooltipActive || data == null)
                return;

            current.ReceiveData(data);
        }

        public void Close()
        {
            if (!TooltipActive) return;
            current.Close();
            current = null;
        }
    }
}
