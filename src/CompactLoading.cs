/*
 * Shows a loading panel at start, keeps it up for three frames and then deactivates it; Use shows
 * it again and clears the static instance reference. Positioning lowers it 0.3 units on 4:3
 * screens and always places it at z -0.15.
 */
using UnityEngine;

public class CompactLoading : MonoBehaviour {
    public static CompactLoading I;
    private float _originalYPositon;

    private int _updatesCount = 3;

    void Awake() { 
        I = this;
        _updatesCount = 3;
    }

    private void Start()
    {
        // The original height is captured before the first Show, so repeated shows offset from the
        // same base instead of accumulating.
        _originalYPositon = transform.position.y;
        Show();
    }

    void Update() {
        if (_updatesCount <= 0)
            return;
        _updatesCount--;
        if (_updatesCount <= 0) {
            gameObject.SetActive(false);
        }
    }

    public void Use()
    {
        Show();
        gameObject.SetActive(true);
        I = null;
    }

    private void Show()
    {
        dfPanel panel = gameObject.GetComponent<dfPanel>();
        panel.BringToFront();
        panel.ResetLayout();
        panel.IsVisible = true;

        
        Vector3 position = panel.transform.position;
        ResolutionHandler resolutionHandler =
            FindObjectOfType<ResolutionHandler>();
        if (resolutionHandler)
        {
            bool ratio43 =
                ResolutionHandler.Is43(resolutionHandler.SelectedAspectRatio.AspectRatio);
            if (ratio43)
            {
                position.y = _originalYPositon - 0.3f;
            }
        }
        position.z = -0.15f;
        panel.transform.position = position;
    }
}
