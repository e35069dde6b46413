/// <summary>
/// Serializable data holder for a player's nickname and token, optionally built from a nickname
/// alone.
/// </summary>
[System.Serializable]
public class Player
{
    #region VARIABLES
    public string nickname;
    public string token;
    #endregion

    #region CONSTRUCTOR
    public Player()
    {

    }

    public Player(string nickname)
    {
        this.nickname = nickname;
    }
    #endregion
}
