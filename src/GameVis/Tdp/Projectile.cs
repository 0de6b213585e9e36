/*
 * Moves the object along an arc from one point to another over a set time, scaling it between two
 * sizes, and disposes it when the time runs out; if base initialization fails, no path is set.
 */
using ClientFramework;
using ClientFramework.Utils;
using UnityEngine;

namespace GameVis.Tdp
{
    public class Projectile : PumpBehaviour
    {
        private Vector3 _from;
        private Vector3 _to;
        private float _fromScale;
        private float _toScale;
        private float _maxHeight;

        private float _time;
        private float _maxTime;

        public void Initialize(Vector3 from, Vector3 to, float time, float maxHeight, float fromScale, float toScale)
        {
            if (!Initialize())
                return;

            _from = from;
            _to = to;
            _fromScale = fromScale;
            _toScale = toScale;
            _maxHeight = maxHeight;

            _time = 0;
            _maxTime = time;

            transform.position = _from;
        }

        protected override void Update()
        {
            _time += Time.deltaTime;
            // Disposal happens on the frame that time runs out, before the object is placed
            // exactly at the end point.
            if (_time >= _maxTime)
            {
                Dispose();
                return;
            }

            // The sine term adds height that is zero at both ends and peaks at the midpoint; at
            // half the time the object is maxHeight above the straight line between the points.
            transform.position = Vector3.Lerp(_from, _to, _time / _maxTime) + new Vector3(0, _maxHeight * Mathf.Sin(Mathf.PI * _time / _maxTime), 0);
            transform.localScale = Vector3.one * Mathf.Lerp(_fromScale, _toScale, _time / _maxTime);
        }
    }
}
