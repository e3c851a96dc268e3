using SensorToolkit;
using UnityEngine;
using UnityEngine.VFX;

namespace JALMEFEN.Skills
{
    [RequireComponent(typeof(LineRenderer))]
    [RequireComponent(typeof(RaySensor2D))]
    public class Laser : MonoBehaviour
    {
        private RaySensor2D _sensor;
        private LineRenderer _line;
        private VisualEffect _vfx;
        private Transform _parent;
        private Vector3 _direction;
        private float _range;

        /// <summary>
        /// Can be called again to retarget: direction, range and layers are reapplied on every
        /// call, while components are looked up and the effect asset assigned only on the first
        /// call.
        /// </summary>
        public void Init(Transform parent, Vector3 direction, LayerMask layer, VisualEffectAsset asset, float range)
        {
            _parent = parent;
            _direction = direction;
            _range = range;
            
            var gameObject = base.gameObject;
            
            if (_sensor == null)
            {
                _sensor = gameObject.GetComponent<RaySensor2D>();
                // Manual mode means the sensor only updates when Update calls Pulse, once per
                // frame.
                _sensor.SensorUpdateMode = RaySensor2D.UpdateMode.Manual;
                _sensor.DetectsOnLayers = new LayerMask();
            }

            _sensor.DetectsOnLayers = layer;
            // Using one mask for detection and obstruction makes the first collider on that layer
            // stop the beam.
            _sensor.ObstructedByLayers = layer;
            _sensor.Length = range;
            _sensor.Direction = direction;

            if (_line == null)
            {
                _line = gameObject.GetComponent<LineRenderer>();
                _line.positionCount = 2;
            }

            if (_vfx == null)
            {
                var vfx = Instantiate(new GameObject("VFX"), gameObject.transform);
                _vfx = vfx.AddComponent<VisualEffect>();
                _vfx.visualEffectAsset = asset;
            }
        }

        /// <summary>
        /// Does nothing until Init has run, since the sensor field is set there.
        /// </summary>
        private void Update()
        {
            if (_sensor == null)
            {
                return;
            }
            
            _sensor.Pulse();

            // The beam ends at the obstruction point, else at full range; for example, parent
            // (0,0,0), direction (1,0,0) and range 5 give (5,0,0).
            var finalPosition = _sensor.ObstructedBy != null ? (Vector3)_sensor.ObstructionRayHit.point : _parent.position + _direction * _range;
            _line.SetPosition(1, finalPosition);
            _vfx.transform.position = finalPosition;
            _line.SetPosition(0, _parent.position);
        }
    }
}
