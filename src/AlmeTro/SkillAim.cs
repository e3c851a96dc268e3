using JALMEFEN.Input;
using JALMEFEN.SpacialOrientation;
using UnityEngine;

namespace AlmeTro
{
	/// <summary>
	/// Drives a growing skill aim indicator. Grow raises currentPercentage each call and shows both
	/// objects. Update scales main from that percentage and moves the aim marker with the move
	/// input, within a distance tied to the scale. Hide resets and hides both. The percentage runs
	/// from a minimum derived from minimumScale and maxRadius up to 100, and at 100 main's scale
	/// equals maxRadius.
	/// </summary>
	public class SkillAim: MonoBehaviour
	{

		public Transform main;
		public Transform aim;
		public SpacialOrientation _spacialOrientation;
		public float speed = 300f;
		public float minimumScale = 1f;
		public float maxRadius = 3.5f;

		/// <summary>
		/// This is 0 until the first Grow or Update computes it, so Start's Hide sets
		/// currentPercentage to 0.
		/// </summary>
		private float _minimumPercentage = 0f;
		public float currentPercentage = 0f;
		public bool enable = false;
		private Vector3 _offset;

		private PXSpacialOrientation Input {get {return PXInputManager.Input;}}
		
		public Vector3 Position => aim.position;
		
		
		void Start()
		{
			// The aim's starting local position is the point Grow and Hide return it to.
			_offset = aim.localPosition;
			Hide();
		}

		public void Grow(float delta, bool instant = false)
		{
			if (!enable)
			{
				enable = true;
			 	
				currentPercentage = _minimumPercentage;
				aim.localPosition = _offset;
			}
			
			if (currentPercentage < _minimumPercentage)
			{
				currentPercentage = _minimumPercentage;
			}

			// For example, minimumScale 1 and maxRadius 3.5 give about 28.57 percent. Because this
			// runs after the clamp above, the first Grow clamps with the previous value.
			_minimumPercentage = minimumScale * 100f / maxRadius;
			
			if(instant)
			{
				currentPercentage = 100f;
			}
			else
			{
				// Delta is in percent per second. For example, 50 takes the indicator from 28.57
				// to 100 in about 1.43 s. The percentage can pass 100, and Update clamps only the
				// displayed scale.
				currentPercentage += delta * Time.deltaTime;
			}

			aim.gameObject.SetActive(true);
			main.gameObject.SetActive(true);
		}

		public void Hide()
		{
			currentPercentage = _minimumPercentage;
			
			enable = false;
			aim.localPosition = _offset;
			
			aim.gameObject.SetActive(false);
			main.gameObject.SetActive(false);
		}

		void Update()
		{
			if (enable)
			{
				if (currentPercentage < _minimumPercentage)
				{
					currentPercentage = _minimumPercentage;
				}

				_minimumPercentage = minimumScale * 100f / maxRadius;
				
				float clampedPercent = Mathf.Clamp(currentPercentage, _minimumPercentage, 100f);
				// For example, 50 percent of maxRadius 3.5 gives a scale of 1.75.
				float scaleValue = maxRadius * clampedPercent / 100f;
				
				
				main.localScale = new Vector3(
					scaleValue,
					scaleValue,
					1f);

				Vector2 direction = Input.Player.Move.ReadValue<Vector2>();

				if (direction.magnitude > 0.001f)
				{
					direction = direction.normalized;
					Vector3 localPosition = aim.localPosition;
					localPosition.z = 0f;

					// Squaring each axis while keeping its sign slows diagonals. Normalized
					// (0.707, 0.707) becomes 0.5 on each axis, about 0.71 of the straight speed.
					Vector3 nextPosition = new Vector3(
						Mathf.Pow(direction.x, 2) * Mathf.Sign(direction.x),
						Mathf.Pow(direction.y, 2) * Mathf.Sign(direction.y),
						0f) * speed * Time.deltaTime;
					
					localPosition += new Vector3(nextPosition.x, nextPosition.y, 0f);
					
					// The marker may travel up to five times the scale value from main's origin,
					// for example 8.75 at full size with maxRadius 3.5.
					localPosition = Vector3.ClampMagnitude(
						localPosition,
						scaleValue * 5f);	
					
					aim.localPosition = localPosition;
				}
			}
		}
	}
}
