//the controller that controls the particle
using UnityEngine;
using System.Collections;

namespace MallMiniGame
{
    public class FlameThrowerController : MonoBehaviour
    {
        [SerializeField]
        private ParticleSystem attachedParticleSystem;
        [SerializeField]
        private float raycastDistance;
        private float range;
        [SerializeField]
        private float fireLength = 1f; //how long does fire emit

        public void fireOnce()
        {
            // range is the distance to the first hit, or raycastDistance when nothing is hit
            // within that distance.
            range = getDistance(transform);

            // Particle start speed equals the range, so a particle covers that distance in one
            // second.
            attachedParticleSystem.startSpeed = range;

            // Because startSpeed now equals range, the first branch always gives 1 second and the
            // second gives fireLength / range: range 5 with fireLength 1 stops after 0.2 seconds,
            // while range 0.5 emits for 1 second.
            float inverseTime = range < fireLength ?
                    range / attachedParticleSystem.startSpeed :
                    fireLength / attachedParticleSystem.startSpeed;

            attachedParticleSystem.Play();


            StartCoroutine(WaitFor(attachedParticleSystem, inverseTime));
        }

        IEnumerator WaitFor(ParticleSystem _particle, float _seconds)
        {
            yield return new WaitForSeconds(_seconds);
            // Stop halts emission; particles already emitted live out their lifetime.
            _particle.Stop();

        }


        public float getDistance(Transform raycastForward)
        {
            float _distance = raycastDistance;
            Ray rayCastMe = new Ray(raycastForward.position, raycastForward.forward);
            RaycastHit hit;
            if (Physics.Raycast(rayCastMe, out hit, raycastDistance))
            {
                _distance = Vector3.Distance(hit.point, raycastForward.position);
            }
            return _distance;
        }




    }
}
