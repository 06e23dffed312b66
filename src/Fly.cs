using UnityEngine;

/// <summary>The fly in the shelter: it buzzes while it is there; killing it stops the buzz.</summary>
public class Fly : MonoBehaviour
{
    private AudioSource _buzz;

    private void OnEnable()
    {
        _buzz = GlobalTools.PlaySound("FlyBuzz");
    }

    public void StopSound()
    {
        if (_buzz != null)
        {
            _buzz.Stop();
        }
        gameObject.SetActive(false);
    }
}
