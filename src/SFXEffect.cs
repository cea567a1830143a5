/*
 * Plays the sound registered under id in the skin data of this object's SkinController, ignoring
 * target and owner. The volume is the clip's own volume times the global volume for volumeType.
 * Nothing plays when there is no skin data or no entry for id.
 */
using DG.Tweening;
using UnityEngine;
    public class SFXEffect : EffectBase
    {
        [SerializeField] private string id = "AudioClipID";
        [SerializeField] private VolumeType volumeType = VolumeType.EffectVolume;
        private SkinController skinController;

        private void Awake()
        {
            skinController = gameObject.GetComponentPlugged<SkinController>();
        }

        public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
        {
            // The skin comes from the object holding this effect, not from the target.
            SkinData _skinData = skinController.GetSkinData();
            if(!_skinData)
            {
                return;
            }

            SkinSFX sfx = _skinData.GetSFX(id);
            if(sfx == null)
            {
                return;
            }

            Audio.SoundManager.Play(sfx.AudioClip, sfx.Volume * AudioVolumes.GetVolumeByType(volumeType));
        }

        public override void LoadAttributes(AttributeController attributeController) { }
    }
