// Stand-in for UnityEngine.U2D's SpriteAtlas (engine not available here): GetSprite(name) gives a placeholder Sprite of that name.
namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        public Sprite GetSprite(string name)
        {
            Sprite sprite = new Sprite();
            sprite.name = name;
            return sprite;
        }
    }
}
