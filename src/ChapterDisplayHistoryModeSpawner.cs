/*
 * A component whose Start and Update bodies are empty, so it performs no work.
 */
using ModestTree;
using UnityEngine;

public class ChapterDisplayHistoryModeSpawner : MonoBehaviour
{
	void Start ()
	{
	}
	
	void Update () {
		
	}
}
