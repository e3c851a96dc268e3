/*
 * Serializable settings types pair a UI or asset reference with an enable flag, or hold sets of
 * state colors, so they can be edited in the Inspector. VariableText pairs a string with a color.
 * PXUtility is a stateless static helper class. It provides corner tables for placing
 * RectTransforms, removal of every handler from Action events, a layer mask test, console command
 * registration, and number, Roman numeral and clock formatting.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DebuggingEssentials;
using JALMEFEN.UI;
using GartaRel;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace JALMEFEN.Utility {
	[System.Serializable]
	public class TextMeshProToggle {
		public TextMeshProUGUI tmp;
		public bool enable;
	}

	[System.Serializable]
	public class PXButtonToggle {
		public PXButton button;
		public bool enable;
	}

	[System.Serializable]
	public class ImageGroupToggle {
		public Image image;
		public List<Sprite> list;
		public bool enable;
	}
		
	[System.Serializable]
	public class GameObjectToggle {
		public GameObject gameObject;
		public bool enable;
	}

	[System.Serializable]
	public class StringToggle {
		public string text;
		public bool enable;
	}

	[System.Serializable]
	public class SpriteToggle {
		public Sprite sprite;
		public Sprite hold;
		public bool enable;
	}
		
	[System.Serializable]
	public class CurveToggle {
		public AnimationCurve curve;
		public bool enable;
	}

    [System.Serializable]
    public class GraphicsOptionsToggle {
        public GraphicsOptions Options;
        public bool enable;

        /// <summary>
        /// Writes the same color to every graphic in Options.Graphics, for example one of the state
        /// colors held in GraphicsOptions.
        /// </summary>
        public void Set(Color color) {
            foreach (MaskableGraphic graph in Options.Graphics) {
                graph.color = color;
            }
        }
    }

    [System.Serializable]
    public class GraphicsOptions {
        public List<MaskableGraphic> Graphics;
        public Color Clicked = Color.white;
        public Color Hover = Color.white;
        public Color Normal = Color.white;
        public Color Disable = Color.white;
    }

    [System.Serializable] public class VariableText {
        public string value;
        public Color color = Color.white;


        public VariableText(string value, Color color) {
            this.value = value;
            this.color = color;
        }
        /// <summary>
        /// The color is parsed from an HTML-style string such as "#FF8800", and the parse result is
        /// written straight into this.color.
        /// </summary>
        public VariableText(string value, string hexColor) {
            this.value = value;
            ColorUtility.TryParseHtmlString(hexColor, out this.color);
        }

        /// <summary>
        /// Six hex digits in RRGGBB order, with no leading '#' and no alpha.
        /// </summary>
        public string Hex => ColorUtility.ToHtmlStringRGB(color);
    }
	
	public static class PXUtility {

	    public enum RectCorner {
	        TopLeft,
	        TopRight,
	        BottomLeft,
	        BottomRight
        }
        
        /// <summary>
        /// For each corner, the pivot is the diagonally opposite corner of the rect, while
        /// AnchorDict places both anchors at the named corner of the parent.
        /// </summary>
        public static readonly Dictionary<RectCorner, Vector2> PivotDict = new Dictionary<RectCorner, Vector2>() {
            { RectCorner.TopLeft, new Vector2(1f, 0f) },
            { RectCorner.TopRight, new Vector2(0f, 0f) },
            { RectCorner.BottomLeft, new Vector2(1f, 1f) },
            { RectCorner.BottomRight, new Vector2(0f, 1f) }
        };

        public static readonly Dictionary<RectCorner, Vector2[]> AnchorDict = new Dictionary<RectCorner, Vector2[]> {
            { RectCorner.TopLeft, new Vector2[] { new Vector2(0f, 1f), new Vector2(0f, 1f) } },
            { RectCorner.TopRight, new Vector2[] { new Vector2(1f, 1f), new Vector2(1f, 1f) } },
            { RectCorner.BottomLeft, new Vector2[] { new Vector2(0f, 0f), new Vector2(0f, 0f) } },
            { RectCorner.BottomRight, new Vector2[] { new Vector2(1f, 0f), new Vector2(1f, 0f) } }
        };
        
		/// <summary>
		/// The event is passed by ref so the caller's own field changes. GetInvocationList returns
		/// a snapshot array, so removing handlers inside the loop is fine, and once every handler
		/// is removed the field is null. The two overloads below work the same way for more
		/// arguments.
		/// </summary>
		public static void EventClear<T>(ref System.Action<T> e) {
			if (e == null) return;
			foreach (System.Delegate del in e.GetInvocationList()) {
				e -= (System.Action<T>)del;		
			}
		}
		
		public static void EventClear<T, T1>(ref System.Action<T, T1> e) {
			if (e == null) return;
			foreach (System.Delegate del in e.GetInvocationList()) {
				e -= (System.Action<T, T1>)del;		
			}
		}
		
		public static void EventClear<T, T1, T2>(ref System.Action<T, T1, T2> e) {
			if (e == null) return;
			foreach (System.Delegate del in e.GetInvocationList()) {
				e -= (System.Action<T, T1, T2>)del;		
			}
		}
		
		public static bool IsInLayerMask(GameObject obj, LayerMask layerMask) {
			// Tests the bit for the object's layer: layer 8 gives 1 << 8 = 256, so the result is
			// true only if bit 256 is set in the mask.
			return ((layerMask.value & (1 << obj.layer)) > 0);
		}

		/// <summary>
		/// Passes the component to RuntimeConsole so its console commands become available; pair it
		/// with UnRegisterConsoleCommands.
		/// </summary>
		public static void RegisterConsoleCommands(MonoBehaviour component) {
			RuntimeConsole.Register(component);
		}

		public static void UnRegisterConsoleCommands(MonoBehaviour component) {
			RuntimeConsole.Unregister(component);
		}

		public static void SetSpriteAlpha(float alpha, ref SpriteRenderer sprite) {
			// Color is a struct, so it is copied, changed and assigned back; only alpha changes.
			Color col = sprite.color;
			col.a = alpha;
			sprite.color = col;
		}

		public static readonly Dictionary<int, string> RomanConverter = new Dictionary<int, string>() {
			{ 0, "I" }, 
			{ 1, "I" },
			{ 2, "II" },
			{ 3, "III" },
			{ 4, "IV" },
			{ 5, "V" }
		};

		public static string FloatToRpgString(this int value) => FloatToRpgString((float)value);

		public static string FloatToRpgString(this float value) {
			// Thresholds are checked largest first: 2,340,000 gives "2.3M", 1500 gives "1.5K", and
			// 999 gives "999". The decimal mark follows the current culture, and negative values
			// take the plain branch.
			return (value >= 1000000f ? ((value / 1000000f).ToString("0.#", CultureInfo.CurrentCulture) + "M") : (value >= 1000f ? ((value / 1000f).ToString("0.#", CultureInfo.CurrentCulture) + "K") : value.ToString("0.#", CultureInfo.CurrentCulture)));
		}

		public static string SecondsToClockString(this float s, bool force = false) {
			// Fractions are truncated: 3725 gives hours 1, minutes 2 and seconds 5. That prints
			// "1:2:05", or "1:02:05" with force. The hours part is dropped when it is zero, so 65
			// gives "1:05".
			int hours = (int)(s / 3600f);
			int minutes = (int)((s % 3600f) / 60);
			int seconds = (int)(s % 60);
			return $"{(hours > 0 ? hours.ToString() + ":" : "")}{(force ? minutes.ToString("00") : minutes.ToString())}:{seconds:00}";
		}
	}
}
