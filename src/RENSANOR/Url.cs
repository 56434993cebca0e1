using System;

namespace RENSANOR
{
  /// <summary>
  /// A request address that converts to and from string. AddField appends a query field in place,
  /// with "?" before the first field and "&" before the others.
  /// </summary>
  public class Url
  {
    private string url;

    public Url(string url)
    {
      this.url = url;
    }

    public void AddField(string name, string value)
    {
      url += (url.Contains("?") ? "&" : "?") + Uri.EscapeDataString(name) + "=" + Uri.EscapeDataString(value ?? string.Empty);
    }

    public static implicit operator Url(string url)
    {
      return new Url(url);
    }

    public static implicit operator string(Url url)
    {
      return url == null ? null : url.url;
    }

    public override string ToString()
    {
      return url;
    }
  }
}
