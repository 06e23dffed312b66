/*
 * Contract that exposes onDestroy, a parameterless event that callers can subscribe to.
 */
using System;

namespace Assets.Scripts.Controllers
{
    public interface IDestroyable
    {
        event Action onDestroy;
    }
}
