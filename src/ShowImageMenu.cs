/*
 * Show opens the menu, then stores a sprite that Start copies into the image when it first runs.
 */
using Menus;
using UnityEngine;
using UnityEngine.UI;

public class ShowImageMenu : Menu<ShowImageMenu>
{
    public Image image;

    private Sprite imageSprite;
    
	private void Start()
    {
        image.sprite = imageSprite;
    }
	
    public static void Show(Sprite imageSprite) 
	{
        Open();
        instance.imageSprite = imageSprite;
    }
}
