/*
 * Fades a set of x-ray renderers according to whether the injected player is inside any of the
 * entity detectors. Start wires each detector's enter and exit events to Check. Check sets
 * "_Transparency" on every material of each renderer to 1 while the player is inside any detector,
 * and to 0 otherwise.
 */
using System.Linq;
using UnityEngine;
using Zenject;
using Sirenix.OdinInspector;

public class ToggleInteriorV2 : MonoBehaviour
{
    [SerializeField] Collider[] triggers = null;
    [SerializeField] EntityDetector[] detectors = null;
    [SerializeField] Renderer[] xRayRenderers = null;
    [Inject] Player player;

    [SerializeField] bool hideOnStart = true;

    private void Start()
    {
        foreach (var detector in detectors)
        {
            if (detector == null) 
            {
                continue;
            }
        
            // Any entity entering or leaving triggers a full recheck of the player, not of the
            // entity that caused it.
            detector.OnEntityEnter += _ => Check();
            detector.OnEntityExit += _ => Check();
        }

        // Hide applies 0, the same state as when the player is outside every detector.
        if (hideOnStart) 
        {
            Hide();
        }
    }

    private void Check()
    {
        // Null detectors are skipped here as when subscribing.
        Set(detectors.Any(detector => detector != null && detector.Contains(player)) ? 1 : 0);
    }

    private void Set(float transparency)
    {
        foreach(var renderer in xRayRenderers)
        {
            if(renderer == null)
            {
                continue;
            }
            
            foreach (var material in renderer.materials)
            {
                material.SetFloat("_Transparency", transparency);
            }
        }
    }
    
    /// <summary>
    /// Show and Hide appear as inspector buttons for setting either state by hand.
    /// </summary>
    [ButtonGroup]
    private void Show() => Set(1);

    [ButtonGroup]
    private void Hide() => Set(0);
}
