using System;

/// <summary>
/// The quiz's own branding: a logo URL, used when the course branding has no small logo.
/// </summary>
[Serializable]
public class Branding
{
    public string logo;
}
