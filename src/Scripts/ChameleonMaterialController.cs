/*
 * Drives a two-texture blend on a shared chameleon material, where a float property mixes the base
 * look with a secondary texture chosen from four ingredient textures. ChangeToTexture sets the
 * texture and animates the blend up to 1. ReturnToNormal animates it back to 0, and SetTexture
 * snaps it straight to 1. Each animated fade first stops both stored coroutines, so only one fade
 * writes the blend at a time. Start and OnDisable force the blend to 0.
 */
using System;
using UnityEngine;

namespace MallMiniGame
{
    public class ChameleonMaterialController : MonoBehaviour
    {
        [SerializeField]
        private Material chameleonMaterial = null;
        [SerializeField]
        private Texture2D cornCubTexture = null;
        [SerializeField]
        private Texture2D hotPepperTexture = null;
        [SerializeField]
        private Texture2D watermelonTexture = null;
        [SerializeField]
        private Texture2D sodaCanTexture = null;
        [SerializeField]
        private float pickPowerupDuration = 0f;
        [SerializeField]
        private float revertToNormalDuration = 0f;
        
        /// <summary>
        /// Handles to the running fades, kept so that starting either fade can stop both before it
        /// writes the blend.
        /// </summary>
        private Coroutine changeTextureRoutine;
        private Coroutine revertRoutine;
        /// <summary>
        /// Material property names passed to SetTexture, SetFloat and GetFloat: the secondary
        /// texture slot and the blend weight.
        /// </summary>
        private readonly string secondaryTexture = "_SecTex";
        private readonly string blend = "_Blend";

        private void Start()
        {
            // Resetting to 0 here and in OnDisable leaves the material on its base look whenever
            // this component starts or stops.
            chameleonMaterial.SetFloat(blend, 0);
        }

        private void OnDisable()
        {
            chameleonMaterial.SetFloat(blend, 0);
        }
        
        public void ChangeToTexture(IngredientsIDs _ingredient)
        {
            // An ingredient outside these four cases leaves the previous secondary texture in
            // place, but the fade below still runs.
            switch (_ingredient)
            {
                case IngredientsIDs.HotPepper:
                    chameleonMaterial.SetTexture(secondaryTexture, hotPepperTexture);
                    break;

                case IngredientsIDs.Watermelon:
                    chameleonMaterial.SetTexture(secondaryTexture, watermelonTexture);
                    break;

                case IngredientsIDs.SodaCan:
                    chameleonMaterial.SetTexture(secondaryTexture, sodaCanTexture);
                    break;

                case IngredientsIDs.CornCub:
                    chameleonMaterial.SetTexture(secondaryTexture, cornCubTexture);
                    break;
            }

            if (revertRoutine != null)
            {
                StopCoroutine(revertRoutine);
            }

            if (changeTextureRoutine != null)
            {
                StopCoroutine(changeTextureRoutine);
            }

            // The fade starts from the current blend rather than 0. If a revert was stopped at
            // 0.4, the fade continues from 0.4 toward 1 over pickPowerupDuration with no jump, and
            // the callback writes each value it gets into the blend.
            changeTextureRoutine = StartCoroutine(StaticMethods.lerp(chameleonMaterial.GetFloat(blend), 1, pickPowerupDuration, (intermVal, finish) =>
            {
                chameleonMaterial.SetFloat(blend, intermVal);
            }));
        }

        /// <summary>
        /// it does not check if there is changeTextureRoutine running
        /// </summary>
        /// <param name="_projectileName">The name location where the string itself contains the projectile type, the textures will be determined by it</param>
        public void SetTexture(string _projectileName)
        {
            // The checks are separate ifs, so a name that contains several keys ends on the last
            // match, with Watermelon taking precedence. A name that contains none leaves the
            // material unchanged.
            if (_projectileName.Contains("HotPepper"))
            {
                chameleonMaterial.SetTexture(secondaryTexture, hotPepperTexture);
                chameleonMaterial.SetFloat(blend, 1);
            }

            if (_projectileName.Contains("SodaCan"))
            {
                chameleonMaterial.SetTexture(secondaryTexture, sodaCanTexture);
                chameleonMaterial.SetFloat(blend, 1);
            }

            if (_projectileName.Contains("CornCub"))
            {
                chameleonMaterial.SetTexture(secondaryTexture, cornCubTexture);
                chameleonMaterial.SetFloat(blend, 1);
            }

            if (_projectileName.Contains("Watermelon"))
            {
                chameleonMaterial.SetTexture(secondaryTexture, watermelonTexture);
                chameleonMaterial.SetFloat(blend, 1);
            }
        }
        
        public void ReturnToNormal()
        {
            // This is an exact compare: only a blend of exactly 0 skips the revert, and any
            // leftover value, even 0.001, starts a new fade.
            if (chameleonMaterial.GetFloat(blend) == 0f)
            {
                return;
            }

            if (changeTextureRoutine != null)
            {
                StopCoroutine(changeTextureRoutine);
            }

            if (revertRoutine != null)
            {
                StopCoroutine(revertRoutine);
            }

            // Fades from the current value down to 0 over revertToNormalDuration, after any fade
            // toward 1 has been stopped so the two cannot both write the blend.
            revertRoutine = StartCoroutine(StaticMethods.lerp(chameleonMaterial.GetFloat(blend), 0, revertToNormalDuration, (intermVal, finish) =>
            {
                chameleonMaterial.SetFloat(blend, intermVal);
            }));
        }
    }
}
