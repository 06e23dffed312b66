/*
 * Exposes a player's interaction, inventory and movement components, assigned in the inspector,
 * through read-only properties. It also raises onDestroy when Unity destroys the object, so that
 * listeners can drop their references.
 */
using Assets.Scripts.Controllers;
using System;
using UnityEngine;

namespace Assets.Scripts.Gameplay.Scavenge
{
    public class ScavengePlayer : MonoBehaviour, IDestroyable
    {
        /// <summary>
        /// Starts as an empty delegate, so raising it needs no null check even when nobody has
        /// subscribed.
        /// </summary>
        public event Action onDestroy = delegate { };

        [SerializeField]
        private PlayerInteraction playerInteraction;

        [SerializeField]
        private PlayerInventory playerInventory;

        [SerializeField]
        private PlayerMovement playerMovement;

        public PlayerMovement PlayerMovement
        {
            get
            {
                return this.playerMovement;
            }
        }

        public PlayerInventory PlayerInventory
        {
            get
            {
                return this.playerInventory;
            }
        }

        public PlayerInteraction PlayerInteraction
        {
            get
            {
                return this.playerInteraction;
            }
        }

        /// <summary>
        /// Unity calls this when the component or its GameObject is destroyed, and subscribers run
        /// in the order they subscribed.
        /// </summary>
        public void OnDestroy()
        {
            onDestroy();
        }
    }
}
