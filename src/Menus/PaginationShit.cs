using UnityEngine;

public class PaginationShit : MonoBehaviour
{
    public bool isOn { get; set; }
}
