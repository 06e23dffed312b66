/*
 * The options screen, exposing the rotation sensitivity, music volume and sound effect volume
 * sliders and the version label so other code can read and set them. Back returns to the main
 * menu.
 */
namespace Assets.GUI.MainMenu
{
    using UnityEngine;
    using UnityEngine.UI;
    using Wrapped = Assets.Scripts.GUI.Wrapped;

    public class OptionsPanel : MenuPanel
    {
        /// <summary>
        /// Unity serializes this field by name, so renaming it drops the inspector reference unless
        /// FormerlySerializedAs keeps the old name.
        /// </summary>
        [SerializeField]
        private Slider _RotationSensitive;

        [SerializeField]
        private Slider _musicVolume;

        [SerializeField]
        private Slider _sfxVlume;

        [SerializeField]
        public Wrapped _versionLabel;
        
        public Slider RotationSensitive
        {
            get
            {
                return this._RotationSensitive;
            }
        }

        public Slider MusicVolume
        {
            get
            {
                return this._musicVolume;
            }
        }

        public Slider SfxVolume
        {
            get
            {
                return this._sfxVlume;
            }
        }

        public Wrapped VersionLabel
        {
            get
            {
                return this._versionLabel;
            }
        }

        public override MenuControl.EMenuCurrentView BackView
        {
            get
            {
                return MenuControl.EMenuCurrentView.MENU;
            }
        }
    }
}
