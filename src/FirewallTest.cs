/// <summary>
/// A running firewall test; it is given a copy of each connection error.
/// </summary>
public class FirewallTest
{
    public string errorText;
}
