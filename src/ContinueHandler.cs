using UnityEngine;

// What a game does when the continue offer is taken, declined, or taken without enough coins
public interface IContinue
{
    void OnContinueSuccess(int continueCost);
    void OnContinueFailed();
    void OnContinueFailedNoCoins();
}

// The game over panel that shows the game's own info with the continue offer
public interface IContinuePanel
{
    void UpdateInfo();
}

// The continue offer after a game over: its panel's continue button pays continueCost, its decline button ends the game
public class ContinueHandler : MonoBehaviour
{
    public int continueCost = 5;
    public GameObject continuePanel;

    IContinue _delegate;
    IContinuePanel _contPanelDelegate;
    int _continueCount;

    public IContinue Delegate
    {
        get { return _delegate; }
        set { _delegate = value; }
    }

    public IContinuePanel ContPanelDelegate
    {
        get { return _contPanelDelegate; }
        set { _contPanelDelegate = value; }
    }

    public int ContinueCount
    {
        get { return _continueCount; }
    }

    public void Show()
    {
        continuePanel.SetActive(true);

        if (_contPanelDelegate != null)
        {
            _contPanelDelegate.UpdateInfo();
        }
    }

    public void Continue()
    {
        if (continueCost > Grid.coinManager.Coins)
        {
            _delegate.OnContinueFailedNoCoins();
            return;
        }

        continuePanel.SetActive(false);
        _continueCount++;
        _delegate.OnContinueSuccess(continueCost);
    }

    public void Decline()
    {
        continuePanel.SetActive(false);
        _continueCount = 0;
        _delegate.OnContinueFailed();
    }
}
