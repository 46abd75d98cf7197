using UnityEngine;

/// <summary>
/// Gives access to every Sprite under one Resources folder, set per instance in the editor.
/// </summary>
public class ImageSpriteResourceLoader : MonoBehaviour
{
    /* Each class that uses this needs its own instance of this script because it looks for images
     * in certain folders depending on the use case, this is determined in the Unity editor. Aassign
     * each script instance a path to a different folder. In a thing like the PropFilter it loads all
     * the props resources so the same script would not be used.
     */
    //Path where images will be loaded from.
    public string pathToImages;

    //Instance of the array that holds the sprites.
    private Sprite[] sprites;

   //Called by whatever script loads the images into a sprite array.
    public void LoadSprites()
    {
        // An empty or unknown path yields an empty array rather than null, so sprites ends up as a
        // zero-length array.
        var objs = Resources.LoadAll(pathToImages, typeof(Sprite)); //loads the images into an array of objects
        sprites = new Sprite[objs.Length]; //Initializes the sprite array size to be the size of the loaded images
        for(var i = 0; i < objs.Length; i++)
        {
            //casts each object into a sprite and places them in the array
            sprites[i] = (Sprite)objs[i];
        }
    }

    //Called by whatever script to retrieve the loaded sprites.
    public Sprite[] GetSprites()
    {
        // Returns null until LoadSprites has run.
        return sprites;
    }
}
