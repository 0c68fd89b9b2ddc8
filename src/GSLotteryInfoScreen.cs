/*
 * Shows the player's lottery standing from Championship and sells tournament tickets for premium
 * currency. Awake reads the single-ticket and pack prices from booster data, wires the two buy
 * buttons and resets the labels. Each push requests fresh lottery info, and the Repaint callback
 * fills the counts, win chance and cash. It also shows either the pretend root or the reward root.
 * A purchase whose spend succeeds reports the ticket count, saves the profile and closes the
 * screen; otherwise the bank opens.
 */
using com.cyrevex.common;
using com.cyrevex.dragracing.protocol.championship;
using UnityEngine;

public class GSLotteryInfoScreen : IScreen
{
    [SerializeField] UILabel descriptionLabel;
    [Space(10)]
    [SerializeField] UILabel myRaceCountLabel;
    [SerializeField] UILabel allRaceCountLabel;
    [Space(10)]
    [SerializeField] UILabel chancePercentLabel;
    [SerializeField] UILabel cashLabel;
    [SerializeField]
    [Header("BuyButton")]
    UILabel ticket1PriceLabel;
    [SerializeField] UIButton ticket1BuyButton;
    [Space(10)]
    [SerializeField] UILabel ticketPackPriceLabel;
    [SerializeField] UIButton ticketPackBuyButton;

    [Space(10)]
    [SerializeField] GameObject rewardRoot;
    [SerializeField] GameObject pretendRoot;
    [Space(10)]
    [SerializeField] GameObject loadingRoot;

    private Money ticket1Price;
    private Money ticketPackPrice;
    private string descriptionFormat;

    void Awake()
    {
        UpgradeData2.CheckLoaded();
        // Prices have a zero first component and carry the booster value as premium currency,
        // which is also what the price label shows.
        ticket1Price = new Money(0, (double)UpgradeData2.boosterData.GetValue("TournamentTTVTicket", "PremiumPrice4Single"));
        ticket1PriceLabel.text = ticket1Price.premium.ToString();
        
        ticketPackPrice = new Money(0, (double)UpgradeData2.boosterData.GetValue("TournamentTTVTicket", "PremiumPrice"));
        ticketPackPriceLabel.text = ticketPackPrice.premium.ToString();

        ticket1BuyButton.onClick.Add(new EventDelegate(() => BuyTickets(ticket1Price, Money.SpendType.TournamentTTVTicketOne, 1)));
        // The pack always adds 5 tickets and the single button 1, whatever the configured prices
        // are.
        ticketPackBuyButton.onClick.Add(new EventDelegate(() => BuyTickets(ticketPackPrice, Money.SpendType.TournamentTTVTicketPack, 5)));

        // The label's own text is kept as a format string for Repaint, which puts the formatted
        // cash into its {0}, so it has to be read before any Repaint overwrites the label.
        descriptionFormat = descriptionLabel.text;

        Clear();
    }

    private void BuyTickets(Money money, Money.SpendType type, int tickets)
    {
        const int msid = 1; //one money line in game
        // When SpendIt returns false, the bank opens with the same price and nothing is sent or
        // saved.
        if(money.SpendIt(type, firstMsid: msid))
        {
            // The ticket count is sent and the profile saved only after the spend has gone
            // through.
            Championship.Instance.SendAddTickets(tickets);
            Settings.Instance.SaveProfile();
            ScreenController.instance.PopScreen(1);
        }
        else
        {
            ScreenController.instance.ShowBank(ScreenController.Transition2Bank.TournamentTTVTicket, money);
        }
    }

    public override void OnPush()
    {
        base.OnPush();
        sendRequest();
    }

    void sendRequest()
    {
        Loading(true);
        Championship.Instance.GetLotteryInfo(Repaint);
    }

    void Repaint(LotteryResponse response)
    {        
        // On a null response the counters go back to zero, but the description and the pretend and
        // reward roots keep what they last showed.
        if (response == null)
        {
            Debug.LogError("LotteryResponse is null!");
            Clear();
            Loading(false);
        }
        else
        {
            // Rated players ranked 0 to 3 inclusive get the pretend root; for example, rank 2
            // shows pretend, while rank 4 or an unrated player shows reward.
            bool isValidForPretendMower = Championship.Instance.isRated
                                        && response.Rank >= 0
                                        && response.Rank <= 3;

            pretendRoot.SetActive(isValidForPretendMower);
            rewardRoot.SetActive(!isValidForPretendMower);
         
            myRaceCountLabel.text = response.RaceCount.ToString();
            allRaceCountLabel.text = response.RaceTotalCount.ToString();

            // WinChance is a fraction; 0.0125 becomes 1.25 and is shown as "1.25%".
            float percent = ((float)response.WinChance) * 100f;
            chancePercentLabel.text = percent.ToString("0.00") + "%";
            cashLabel.text = Money.ToStringCommon(response.RealCash) + "рублей";

            descriptionLabel.text = string.Format(descriptionFormat, Money.ToStringCommon(response.RealCash));

            Loading(false);
        }
    }

    private void Loading(bool state)
    {
        loadingRoot.SetActive(state);
    }

    void Clear()
    {        
        myRaceCountLabel.text = "0";        
        allRaceCountLabel.text = "0";	    
        chancePercentLabel.text = "0";            
        cashLabel.text = "0 рублей";        
    }
}
