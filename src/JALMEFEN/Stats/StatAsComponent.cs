using JALMEFEN.Stats;
using System.Collections.Generic;
using UnityEngine;

namespace JALMEFEN.Stats
{
    /// <summary>
    /// Registry of FloatStats by name. Names must be unique per component.
    /// </summary>
    public class Stats : MonoBehaviour
    {
        public List<FloatStat> inspectorStats = new List<FloatStat>();
        
        private Dictionary<string, FloatStat> _floatStats = new Dictionary<string, FloatStat>();

        private void Awake()
        {
            _floatStats.Clear();

            CreateTimeModifierHandler();

            // addOnInspectorList is false here because adding to inspectorStats while iterating it
            // would throw.
            foreach (FloatStat stat in inspectorStats)
            {
                BuildFloatStat(stat.name, stat, addOnInspectorList: false);
            }


        }

        private void CreateTimeModifierHandler()
        {
            
        }

        /// <summary>
        /// Adds a stat to the dictionary, so you can access it from Runtime as long as you know its name.
        /// </summary>
        /// <param name="name"> The name of the stat, acts as the ID. </param>
        /// <param name="floatStat"> The stat itself, ex: new FloatStat(...); </param>
        /// <param name="addOnInspectorList"> If you would like to see this stat live updating as you test, you would tick this param on, but you wouldn't be able to change the FloatStat instance as the game is running (Ex: game is running, press tab to manually add 20 attack to our character, when the code is run again, it's overrided by the inspector list). </param>
        public void BuildFloatStat(string name, FloatStat floatStat, bool addOnInspectorList = true)
        {
            // A duplicate name throws instead of replacing the existing stat.
            if (_floatStats.ContainsKey(name))
            {
                throw new System.Exception("Você está tentando criar uma stat que ja existe no dicionário!");
            }
            
            _floatStats.Add(name, floatStat);
            if (addOnInspectorList) inspectorStats.Add(floatStat);
        }
        /// <summary>
        /// Gets a stat from a dictionary.
        /// </summary>
        /// <param name="name"> The name of the stat, you can check if the name exists in the list below. </param>
        /// <returns> The stat you requested. </returns>
        public FloatStat GetFloatStat(string name)
        {
            // Throws KeyNotFoundException for a name that was never registered.
            return _floatStats[name];
        }
    }
}
