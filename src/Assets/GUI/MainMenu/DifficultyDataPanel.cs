/*
 * Looks up difficulty statistic rows by name and reads or writes their label and value texts.
 */
namespace Assets.GUI.MainMenu
{
    using System.Collections.Generic;

    using UnityEngine;

    internal class DifficultyDataPanel : MonoBehaviour
    {
        [SerializeField]
        private List<DifficultyData> _difficultyData = new List<DifficultyData>();
        /// <summary>
        /// Keyed by each row's object name and built once in Awake. Lookups before Awake find
        /// nothing and only log errors.
        /// </summary>
        private Dictionary<string, DifficultyData> _difficultyDataDict = new Dictionary<string, DifficultyData>();

        private void Awake()
        {
            this._difficultyData.ForEach(x =>
            {
                // Dictionary.Add throws on a repeated key, so two rows with the same name stop the
                // build at the duplicate.
                this._difficultyDataDict.Add(x.name, x);
            });
        }

        /// <summary>
        /// A missing key logs an error and returns null instead of throwing. The setters likewise
        /// only log when the key is missing.
        /// </summary>
        public string GetValue(string key)
        {
            if(this._difficultyDataDict.ContainsKey(key))
            {
                return this._difficultyDataDict[key].Value.text;
            }

            Debug.LogError("DifficultyData: " + key + " not found");
            return null;
        }

        public void SetValue(string key, string value)
        {
            if(this._difficultyDataDict.ContainsKey(key))
            {
                this._difficultyDataDict[key].Value.text = value;
            }
            else
            {
                Debug.LogError("DifficultyData: " + key + " not found");
            }
        }

        public string GetLabel(string key)
        {
            if(this._difficultyDataDict.ContainsKey(key))
            {
                return this._difficultyDataDict[key].Label.text;
            }

            Debug.LogError("DifficultyData: " + key + " not found");
            return null;
        }

        public void SetLabel(string key, string value)
        {
            if(this._difficultyDataDict.ContainsKey(key))
            {
                this._difficultyDataDict[key].Label.text = value;
            }
            else
            {
                Debug.LogError("DifficultyData: " + key + " not found");
            }
        }
    }
}
