using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The balls on sale, read from Resources/balls: each has a price and an image.
/// </summary>
public class BallManager : Singleton<BallManager>
{
    public class Item
    {
        public int price;

        public Sprite image;
    }

    public List<Item> items = new List<Item>();

    public BallManager()
    {
        object json;
        SimpleJson.SimpleJson.TryDeserializeObject(FileUtils.ReadTextAsset("balls"), out json);
        JsonBase.ArrayForEach(json, ball => {
            Item item = new Item();
            item.price = JsonBase.AsInt(JsonBase.ObjMember(ball, "price"));
            item.image = Resources.Load<Sprite>(JsonBase.AsString(JsonBase.ObjMember(ball, "image")));
            items.Add(item);
        });
    }
}
