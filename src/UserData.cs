using System.Collections.Generic;
using SimpleJson;

/// <summary>
/// The player's saved progress: best score, coins, the current ball and the balls owned, the first
/// of which is owned from the start.
/// </summary>
public class UserData : JsonBase
{
    public int BestScore;

    public int CoinCount;

    public int CurrentBall;

    public List<int> Balls = new List<int> { 0 };

    public override bool LoadFromJsonObject(JsonObject json)
    {
        BestScore = AsInt(ObjMember(json, "best"));
        CoinCount = AsInt(ObjMember(json, "coins"));
        CurrentBall = AsInt(ObjMember(json, "ball"));
        if (json.ContainsKey("balls"))
        {
            Balls.Clear();
            ArrayForEach(json["balls"], ball => Balls.Add(AsInt(ball)));
        }
        return true;
    }

    /// <summary>
    /// A missing, empty or unreadable file leaves the values as they are.
    /// </summary>
    public void LoadFile(string fileName)
    {
        object json;
        if (SimpleJson.SimpleJson.TryDeserializeObject(FileUtils.ReadWritableTextFile(fileName), out json) && json is JsonObject)
        {
            LoadFromJsonObject((JsonObject)json);
        }
    }

    public void SaveFile(string fileName)
    {
        JsonObject json = new JsonObject();
        json["best"] = BestScore;
        json["coins"] = CoinCount;
        json["ball"] = CurrentBall;
        json["balls"] = Balls;
        FileUtils.WriteTextFile(fileName, SimpleJson.SimpleJson.SerializeObject(json));
    }

    public void AddNewRound(int score)
    {
        if (score > BestScore)
        {
            BestScore = score;
        }
    }

    /// <summary>
    /// Takes the ball's price from the coins; the caller checks that there are enough.
    /// </summary>
    public void BuyBall(int index)
    {
        CoinCount -= BallManager.Instance.items[index].price;
        Balls.Add(index);
    }

    public bool HasBall(int index)
    {
        return Balls.Contains(index);
    }
}
