/*
 * An Effector with durability. Hit subtracts the damage, and the hit that first brings durability
 * to zero or below calls Activate and destroys the object.
 */
using UnityEngine;

namespace Assets.Scripts.Controllers.Common
{
    public class DestructionEffector : Effector
    {
        [SerializeField]
        private int _durability = 30;

        public void Hit(int damage)
        {
            // Hits after durability is used up are ignored, so Activate runs once.
            if (_durability <= 0)
                return;

            _durability -= damage;

            if (_durability <= 0)
            {
                Activate();
                Destroy(gameObject);
            }
        }
    }
}
