using UnityEngine;

/// <summary>
/// In the global namespace so that files importing only ralderix or only Utilities.Common see it.
/// </summary>
public static class ComponentExtensions
{
    public static void SetActive(this Component pComponent, bool pActive)
    {
        pComponent.gameObject.SetActive(pActive);
    }
}
