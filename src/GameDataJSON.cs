/// <summary>
/// Root of the loaded game data, with defaults that mean "nothing loaded yet". A version of -1 is
/// the sentinel that HasLoadedData checks and ClearVersion restores. The branding helpers decide
/// whether customer branding can be shown.
/// </summary>
[System.Serializable]
public class GameDataJSON
{
    public string description;
    public bool baseline;
    public Branding2 branding = new Branding2();
    public int version = -1;
    public string date = "1/1/1969";
    public int quiz_question_timeout = 20;
    public int id = -1;
    public string customer_name = "our firm";
    public string customer_short_name = "our firm";
    public string customer_domain_name = "acme.example";
    public string min_app_version = "000.000.000";
    public int score_version = 0;
    public QD_Topics quiz = new QD_Topics();
    public DataWeek dataWeek = new DataWeek();
    /// <summary>
    /// Sets the same defaults as the field initialisers, so a freshly built instance always reports
    /// that no data is loaded.
    /// </summary>
    public GameDataJSON()
    {
        version = -1;
        date = "1/1/1969";
        quiz_question_timeout = 20;
        score_version = 0;
        quiz = new QD_Topics();
    }


    public Branding2 GetBranding()
    {
        // Returns null when quiz is missing, even if branding itself is present.
        if (quiz == null)
            return null;
        if (branding == null)
            return null;
        return branding;
    }
    public bool BrandingUseCustomer()
    {
        var branding = GetBranding();
        if (branding != null)
        {
            // Customer branding is used only when there is a non-empty app_launch message and the
            // large logo is not an empty string.
            return (branding.customer.message != null && branding.customer.message.app_launch != null && branding.customer.message.app_launch != string.Empty &&
                branding.customer.logo != null && branding.customer.logo.large != string.Empty);
        }

        return false;
    }

    public bool HasLoadedData()
    {
        return version != -1;
    }

    public void ClearVersion()
    {
        version = -1;
    }
}
