/*
 * Builds tables of localized message keys for fifteen bosses, grouped three per gang across five
 * gangs, and uses them to fill boss popups. Awake fills the tables. In singleplayer only, Start
 * shows one of two popups: the intro popup for the current boss when a pending flag is stored in
 * player prefs, or a one-time popup once every boss has been defeated. LoadLevelWithBoss builds a
 * pre-race popup for a chosen boss and hands it a scene name. Gang slots are found by integer
 * division of the boss index by three.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Referente ao gerenciador de bosses.
/// </summary>
public class BossManager : MonoBehaviour
{
    /// <summary>
    /// Cached singleton reference, filled lazily by Instance and cleared in OnDestroy.
    /// </summary>
    private static BossManager _instance;

    /// <summary>
    /// Popup prefabs indexed by boss index. Start also reads the entry at the boss count, so the
    /// list needs one more entry than there are bosses.
    /// </summary>
    public List<BossPopupGUI> bossPopupGUI;
    public GameProgression gameProgression;

    /// <summary>
    /// The boss tables are parallel and indexed by boss index. The two gang tables have five slots,
    /// indexed by boss index divided by three.
    /// </summary>
    private Messages[] _bossStartMessage;
    private Messages[] _bossLevelMessage;
    private Messages[] _bossNameMessage;
    private Messages[] _gangNameMessage;
    private Messages[] _gangIntroMessage;

    /// <summary>
    /// Obtém a instância atual da classe BossManager.
    /// </summary>
    public static BossManager Instance
    {
        get
        {
            if (_instance == null)
            {
                // The component is looked up by object name on first use. After OnDestroy clears
                // the cache, the next access searches again, so a reloaded scene supplies a fresh
                // instance.
                _instance = GameObject.Find("BossManager").GetComponent<BossManager>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Método chamado quando o componente é destruído.
    /// </summary>
    private void OnDestroy()
    {
        _instance = null;
    }

    /// <summary>
    /// Método chamado quando o componente é acordado.
    /// </summary>
    private void Awake()
    {
        // The boss tables are sized from the progression, but the assignments below write indices
        // 0 through 14, so the count must be at least 15.
        int bossCount = gameProgression.GetNumberOfBosses();
        // Inicializa os arrays de mensagens de boss com o número total de bosses
        this._bossStartMessage = new Messages[bossCount];
        this._bossLevelMessage = new Messages[bossCount];
        this._bossNameMessage = new Messages[bossCount];
        this._gangNameMessage = new Messages[5];
        this._gangIntroMessage = new Messages[5];

        // One running index serves all three boss tables. Each block advances it once, through the
        // post-increment on the level message, which keeps the tables aligned.
        int index = 0;

        // Preenche as mensagens de boss e nomes de gangues para cada boss
        this._gangNameMessage[0] = Messages.GangName1;
        this._gangIntroMessage[0] = Messages.GangIntroText1;

        // Bosses 0 to 2 belong to gang slot 0: two sub-bosses, then the gang leader. The same
        // pattern repeats for each later gang.
        this._bossNameMessage[index] = Messages.BossNameSubJacker1;
        this._bossStartMessage[index] = Messages.BossToShowStartSubJacker1;
        this._bossLevelMessage[index++] = Messages.BossToShowLevelSubJacker1;

        this._bossNameMessage[index] = Messages.BossNameSubJacker2;
        this._bossStartMessage[index] = Messages.BossToShowStartSubJacker2;
        this._bossLevelMessage[index++] = Messages.BossToShowLevelSubJacker2;

        this._bossNameMessage[index] = Messages.BossNameJacker;
        this._bossStartMessage[index] = Messages.BossToShowStartJacker;
        this._bossLevelMessage[index++] = Messages.BossToShowLevelJacker;

        this._gangNameMessage[1] = Messages.GangName2;
        this._gangIntroMessage[1] = Messages.GangIntroText2;

        this._bossNameMessage[index] = Messages.BossNameSubButcher1;
        this._bossStartMessage[index] = Messages.BossToShowStartSubButcher1;
        this._bossLevelMessage[index++] = Messages.BossToShowLevelSubButcher1;

        this._bossNameMessage[index] = Messages.BossNameSubButcher2;
        this._bossStartMessage[index] = Messages.BossToShowStartSubButcher2;
        this._bossLevelMessage[index++] = Messages.BossToShowLevelSubButcher2;

        this._bossNameMessage[index] = Messages.BossNameButcher;
        this._bossStartMessage[index] = Messages.BossToShowStartButcher;
        this._bossLevelMessage[index++] = Messages.BossToShowLevelButcher;

        this._gangNameMessage[2] = Messages.GangName3;
        this._gangIntroMessage[2] = Messages.GangIntroText3;

        this._bossNameMessage[index] = Messages.BossNameSubWraith1;
        this._bossStartMessage[index] = Messages.BossToShowStartSubWraith1;
        this._bossLevelMessage[index++] = Messages.BossToShowLevelSubWraith1;

        this._bossNameMessage[index] = Messages.BossNameSubWraith2;
        this._bossStartMessage[index] = Messages.BossToShowStartSubWraith2;
        this._bossLevelMessage[index++] = Messages.BossToShowLevelSubWraith2;

        this._bossNameMessage[index] = Messages.BossNameWraith;
        this._bossStartMessage[index] = Messages.BossToShowStartWraith;
        this._bossLevelMessage[index++] = Messages.BossToShowLevelWraith;

        this._gangNameMessage[3] = Messages.GangName4;
        this._gangIntroMessage[3] = Messages.GangIntroText4;

        this._bossNameMessage[index] = Messages.BossNameSubVindicator1;
        this._bossStartMessage[index] = Messages.BossToShowStartSubVindicator1;
        this._bossLevelMessage[index++] = Messages.BossToShowLevelSubVindicator1;

        this._bossNameMessage[index] = Messages.BossNameSubVindicator2;
        this._bossStartMessage[index] = Messages.BossToShowStartSubVindicator2;
        this._bossLevelMessage[index++] = Messages.BossToShowLevelSubVindicator2;

        this._bossNameMessage[index] = Messages.BossNameVindicator;
        this._bossStartMessage[index] = Messages.BossToShowStartVindicator;
        this._bossLevelMessage[index++] = Messages.BossToShowLevelVindicator;

        this._gangNameMessage[4] = Messages.GangName5;
        this._gangIntroMessage[4] = Messages.GangIntroText5;

        this._bossNameMessage[index] = Messages.BossNameSubTesla1;
        this._bossStartMessage[index] = Messages.BossToShowStartSubTesla1;
        this._bossLevelMessage[index++] = Messages.BossToShowLevelSubTesla1;

        this._bossNameMessage[index] = Messages.BossNameSubTesla2;
        this._bossStartMessage[index] = Messages.BossToShowStartSubTesla2;
        this._bossLevelMessage[index++] = Messages.BossToShowLevelSubTesla2;

        this._bossNameMessage[index] = Messages.BossNameTesla;
        this._bossStartMessage[index] = Messages.BossToShowStartTesla;
        this._bossLevelMessage[index++] = Messages.BossToShowLevelTesla;
    }

    /// <summary>
    /// Método chamado quando o componente é iniciado.
    /// </summary>
    private void Start()
    {
        // Other game modes skip both branches and leave the pending flag untouched.
        if (GlobalVars.gameMode == GlobalVars.GameMode.Singleplayer)
        {
            // Verifica se há um boss a ser mostrado
            int bossToShow = ValteRixPlayerPrefs.GetInt("HasBossToShow", -1);
            // The stored value only signals that a popup is pending. Which boss is shown comes
            // from the progression's current index.
            if (bossToShow != -1)
            {
                int currentBossId = gameProgression.GetCurrentBossIndex();
                // An out-of-range index skips the popup but still clears the pending flag below.
                if (currentBossId >= 0 && currentBossId < this._bossStartMessage.Length)
                {
                    // Instancia o GUI do boss e atualiza as mensagens
                    BossPopupGUI bossPopup = (BossPopupGUI)UnityEngine.Object.Instantiate(this.bossPopupGUI[currentBossId]);
                    string mainText = Localization.get(this._bossStartMessage[currentBossId]);
                    // For example, boss 7 gives gang slot 7 / 3 = 2.
                    string gangName = Localization.get(this._gangNameMessage[currentBossId / 3]);

                    string bossName = Localization.get(this._bossNameMessage[currentBossId]);

                    string gangIntroMessage = Localization.get(this._gangIntroMessage[currentBossId / 3]);

                    bossPopup.Setup(BossPopupGUI.BossPopupState.Intro, currentBossId);
                    // Indices above 2 lie past the first gang, so the previous gang is reported as
                    // defeated. For boss 7 that is slot 7 / 3 - 1 = 1.
                    if (currentBossId > 2)
                    {
                        string defeatedGangName = Localization.get(this._gangNameMessage[currentBossId / 3 - 1]);
                        bossPopup.SetDefeatedGangName(defeatedGangName);
                    }

                    bossPopup.SetGangName(gangName);
                    bossPopup.SetBossName(bossName);
                    bossPopup.SetIntroText(gangIntroMessage);
                    // The start message is a format string whose first placeholder receives the
                    // number of races required.
                    bossPopup.SetMainText(string.Format(mainText, gameProgression.GetRacesRequired()));
                }
                // Clearing and saving the flag makes the intro appear once per stored request.
                ValteRixPlayerPrefs.DeleteIntKey("HasBossToShow");
                ValteRixPlayerPrefs.Save(true);
            }
            else if (gameProgression.PlayerDefeatedAllBosses() && GameManager.Instance.HasPresentedFinalBossesDefeated() == false)
            {
                // Uses the prefab one past the last boss. With 15 bosses,
                // GetGangNameFromBossIndex(15) reads slot 15 / 3 - 1 = 4, the last gang. The
                // GameManager flag is then set and saved so this branch is not taken again.
                BossPopupGUI bossPopup = (BossPopupGUI)UnityEngine.Object.Instantiate(this.bossPopupGUI[gameProgression.GetNumberOfBosses()]);
                string gangName = this.GetGangNameFromBossIndex(gameProgression.GetNumberOfBosses());
                bossPopup.SetDefeatedGangName(gangName);

                // Setup receives the last boss index, which is one less than the count.
                bossPopup.Setup(BossPopupGUI.BossPopupState.FinalGangDefeated, gameProgression.GetNumberOfBosses() - 1);
                GameManager.Instance.UpdateToPresentedFinalBossesDefeated();
                GameManager.Instance.SaveState();
            }
        }
    }
    /// <summary>
    /// Obtém o nome da gangue a partir do índice do boss.
    /// </summary>
    private string GetGangNameFromBossIndex(int bossIndex)
    {
        // Returns the gang before the one the index falls in; for example, index 6 gives slot 1.
        // Only indices of 3 or more map to an existing slot.
        return Localization.get(this._gangNameMessage[bossIndex / 3 - 1]);
    }

    /// <summary>
    /// Carrega um nível com um boss específico.
    /// </summary>
    /// <param name="bossToShow"></param>
    /// <param name="SceneName"></param>
    public void LoadLevelWithBoss(int bossToShow, string SceneName)
    {
        // An out-of-range boss index creates no popup and sets no scene name.
        if (bossToShow >= 0 && bossToShow < this._bossLevelMessage.Length)
        {
            // Instancia o GUI do boss com uma mensagem de nível e recompensa
            BossPopupGUI bossPopup = (BossPopupGUI)UnityEngine.Object.Instantiate(this.bossPopupGUI[bossToShow]);
            // The reward is looked up with 0 as the first argument and the boss index as the
            // second. Its mp value is appended after the bracketed prefix, so a reward of 50 ends
            // the text with " (+50MP)".
            RaceRewards reward = RewardAmounts.GetRewardsForBossRace(0, bossToShow);
            string mainText = Localization.get(this._bossLevelMessage[bossToShow]) + "[#49A6A6] (+" + reward.mp + "MP)";
            string gangName = Localization.get(this._gangNameMessage[bossToShow / 3]);

            string bossName = Localization.get(this._bossNameMessage[bossToShow]);

            string gangIntroMessage = Localization.get(this._gangIntroMessage[bossToShow / 3]);

            bossPopup.Setup(BossPopupGUI.BossPopupState.PreRace, bossToShow);
            bossPopup.SetGangName(gangName);
            bossPopup.SetBossName(bossName);
            bossPopup.SetIntroText(gangIntroMessage);
            bossPopup.SetMainText(mainText);
            // This method loads no scene itself; it only passes the name to the popup.
            bossPopup.SceneNameToLoad = SceneName;
        }
    }
}
