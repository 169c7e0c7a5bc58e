using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using System.Linq;
using UnityEngine.Events;

namespace LorreNix.Parameters
{
    [ExecuteInEditMode]
    public class DropdownBlock : MonoBehaviour
    {
        [System.Serializable]
        public class UnityEventInt : UnityEvent<int> { }

        [HideInInspector]
        public bool controlledByParameterManager = false;
        [HideInInspector]
        public string parameterName = "";

        public DropdownParameter dropdownParameter;
        private int last_dropdownValue = -1;
        private int last_paramValue = -1;

        public Dropdown Dropdown_AttachedDropdown;

        public UnityEventInt OnValueChanged;

        void Start()
        {
            if (controlledByParameterManager && ParametersManager.Exists(parameterName))
            {
                dropdownParameter = ParametersManager.GetParameter(parameterName).GetDropdown();
                Dropdown_AttachedDropdown.ClearOptions();
                Dropdown_AttachedDropdown.AddOptions(dropdownParameter.GetDropdownOptions(LocalizationManager.CurrentLanguage).ToList());
                Dropdown_AttachedDropdown.value = dropdownParameter.value;
            }
        }

        void Update()
        {
            // Liste des dropdownIndex
            // A : L'utilisateur a changé la valeur du dropdown sur l'interface (dropdownIndex)
            // B : La valeur du paramètre a changé (paramIndex)

            // Save
            // Si A : dropdownIndex a changé avec l'utilisateur => on enregistre la valeur du dropdownIndex dans dropdownParameter.value 
            // Si B : paramIndex a changé dans le code => on met à jour le dropdownIndex

            // Au premier update, la valeur du dropdown l'emporte : celle du gestionnaire de paramètres, mise au Start, ou celle choisie depuis
            if (last_dropdownValue == -1 || last_dropdownValue != Dropdown_AttachedDropdown.value)
            {
                last_dropdownValue = Dropdown_AttachedDropdown.value;
                last_paramValue = Dropdown_AttachedDropdown.value;
                dropdownParameter.value = Dropdown_AttachedDropdown.value;

                // Event
                OnValueChanged.Invoke(Dropdown_AttachedDropdown.value);
            }

            if (last_paramValue == -1 || last_paramValue != dropdownParameter.value)
            {
                last_dropdownValue = dropdownParameter.value;
                last_paramValue = dropdownParameter.value;
                Dropdown_AttachedDropdown.value = dropdownParameter.value;

                // Event
                OnValueChanged.Invoke(dropdownParameter.value);
            }

            // Save the parameter in the parameter manager
            if (controlledByParameterManager && ParametersManager.Exists(parameterName))
            {
                ParametersManager.SetParameter(parameterName, dropdownParameter);
            }
        }

        public int GetSelectedIndex()
        {
            return Dropdown_AttachedDropdown.value;
        }

        public void SetSelectedIndex(int index)
        {
            Dropdown_AttachedDropdown.value = index;
        }

        internal int GetValue()
        {
            return Dropdown_AttachedDropdown.value;
        }

        internal string GetTextValue()
        {
            return Dropdown_AttachedDropdown.options[Dropdown_AttachedDropdown.value].text;
        }

        internal void SetValue(int v)
        {
            Dropdown_AttachedDropdown.value = v;
        }
    }
}
