/// <summary>
/// An interface of five parameterless void callbacks for implementers to provide.
/// </summary>
public interface GameSubscriber
{
    void gameStart();
    void gameContinue();
    void gameOver();
    void onGame();
    void offGame();
}
