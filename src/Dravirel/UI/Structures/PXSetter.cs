/*
 * Drives a stepper widget that shows one option label at a time, moved by plus and minus buttons.
 * Awake clones a hidden template text once per option into the container and registers each clone
 * with both buttons' graphics. Every index change raises OnValueChanged, whose first subscriber,
 * Reload, hides every label but the current one. SetValue only moves the index to a matching
 * option and redraws after setup. Labels marked as keys are retranslated when the language
 * changes.
 */
using System.Collections.Generic;
using JALMEFEN.Audio;
using JALMEFEN.UI;
using Dravirel.UI.Structures;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using JALMEFEN.Language;

namespace Dravirel.UI.Structures
{
    [System.Serializable]
    public class PXSetter : MonoBehaviour
    {
        public List<SetterOption> options = new List<SetterOption>();
        public TextMeshProUGUI text;
        public Transform container;
        public PXButton plus;
        public PXButton minus;

        public event System.Action<int> OnValueChanged;

        public int value = 0;
        public int index = 0;
        private bool started = false;

        private void Awake()
        {
            // The template itself is only a source for clones and stays hidden.
            text.gameObject.SetActive(false);
            plus.pointerClick.action.AddListener(() => Plus());
            plus.graphic.enable = true;
            minus.pointerClick.action.AddListener(() => Minus());
            minus.graphic.enable = true;
            // Subscribed before the first invoke below, so that invoke already shows the right
            // label.
            OnValueChanged += (v) => Reload(v);

            // AddOptions also sets started, so a setter filled by code before Awake keeps its
            // labels and skips this build.
            if (started) return;

            foreach (var opt in options)
            {
                var go = Instantiate(text, container);
                go.text = opt.key ? Intl.Get(opt.text, opt.text, true) : opt.text; 
                opt.obj = go.gameObject;
                opt.tmp = go;
                plus.graphic.Options.Graphics.Add(go);
                minus.graphic.Options.Graphics.Add(go);
            }

            // Reads options[index], so an empty list throws here.
            OnValueChanged?.Invoke(options[index].value);
            Intl.OnLanguageChange += OnLanguageChanged;
            started = true;
        }

        private void OnLanguageChanged()
        {
            foreach (var opt in options)
            {
                opt.SetText(opt.key ? Intl.Get(opt.text, opt.text, true) : opt.text); 
            }
        }

        public void AddOptions(List<SetterOption> opts)
        {
            foreach (var o in options)
            {
                Destroy(o.obj);
            }
            
            options.Clear();
            
            foreach (var opt in opts)
            {
                var go = Instantiate(text, container);
                // Unlike Awake, the text is set raw here, but options marked as key are still
                // translated on the next language change.
                go.text = opt.text; 
                opt.obj = go.gameObject;
                opt.tmp = go;
                plus.graphic.Options.Graphics.Add(go);
                minus.graphic.Options.Graphics.Add(go);
            }

            // The labels were built on the entries of opts, so options now refers to the caller's
            // own list.
            options = opts;
            // Keeps the previous index if it still fits and falls back to the first option
            // otherwise; an empty list still throws on the next line.
            if (index >= options.Count) index = 0;
            OnValueChanged?.Invoke(options[index].value);
            started = true;
        }

        void Reload(int v)
        {
            value = v;
            foreach (var opt in options)
            {
                opt.obj.SetActive(false);
            }
            options[index].obj.SetActive(true);
        }

        public void SetValue(int v)
        {
            // Matches by value, not position; with duplicate values the first one wins, and an
            // unknown value leaves the index as it was.
            var opt = options.Find((o) => o.value == v);
            if (opt == null) return;
            index = options.IndexOf(opt);
            
            // Before setup there are no labels to toggle, so only the index is stored; Awake's
            // first invoke then shows it.
            if (started)
            {
                Reload(v);
            }
        }

        void Plus()
        {
            // Stepping doesn't wrap: at the last option plus only plays the error sound, and minus
            // does the same at the first.
            if (index >= options.Count - 1)
            {
                //Play Sound
                AudioManager.Play("error", "ui");
                return;
            }
            
            AudioManager.Play("click", "ui");
            index++;
            OnValueChanged?.Invoke(options[index].value);
        }
        
        void Minus()
        {
            if (index <= 0)
            {
                //Play Sound
                AudioManager.Play("error", "ui");
                return;
            }
            
            AudioManager.Play("click", "ui");
            index--;
            OnValueChanged?.Invoke(options[index].value);
        }

        private void OnDestroy()
        {
            Intl.OnLanguageChange -= OnLanguageChanged;
        }
    }
}
