using System;

/// <summary>
/// The course's branding block: customer and reseller logos, colours and launch message, and the
/// course variant name. Every part exists after loading, as Unity's serializer builds them.
/// </summary>
[Serializable]
public class Branding2
{
    [Serializable]
    public class Logo
    {
        public string small;
        public string large;
    }

    [Serializable]
    public class Colour
    {
        public string foreground;
        public string background;
    }

    [Serializable]
    public class Message
    {
        public string app_launch;
    }

    [Serializable]
    public class Company
    {
        public Logo logo = new Logo();
        public Colour color = new Colour();
        public Message message = new Message();
    }

    [Serializable]
    public class Course
    {
        public string variant_name;
    }

    public Company customer = new Company();
    public Company reseller = new Company();
    public Course course = new Course();
}
