/*
 * A data model for the hub's course registrations as read from server JSON: HUB_CourseList holds
 * HUB_CourseWrapper entries, and each pairs a public id with a HUB_Course. All three types define
 * value equality over their fields, with == delegating to Equals and hashes built from the same
 * fields, so lists decoded from identical JSON compare equal. In the login flow, a response is
 * decoded into a fresh list, trailing slashes are trimmed from the download URL, and the finder
 * methods pick the public id and the course mnemonic sent with the login request.
 */
using UnityEngine;

[System.Serializable]
public class HUB_Course
{
    public string name;
    public string mnemonic;
    public string icon_colour;

    /// <summary>
    /// The hash is seeded with 17 and multiplied by 17 before each field, and null fields add
    /// nothing; an all-null course gives 17, 289, 4913, 83521. Overflow wraps in the default
    /// unchecked context. Equals compares the same three fields, so equal courses hash equally.
    /// </summary>
    public override int GetHashCode()
    {
        int hash = 17;
        hash *= 17;
        if (name != null)
            hash += name.GetHashCode();

        hash *= 17;
        if (mnemonic != null)
            hash += mnemonic.GetHashCode();

        hash *= 17;
        if (icon_colour != null)
            hash += icon_colour.GetHashCode();

        return hash;
    }

    public override bool Equals(object obj)
    {
        // The is-check rejects null and other types before the cast, so other is non-null below.
        if (!(obj is HUB_Course))
            return false;

        var other = obj as HUB_Course;

        // String != compares by value, so null matches only null.
        if (name != other.name)
            return false;

        if (mnemonic != other.mnemonic)
            return false;

        if (icon_colour != other.icon_colour)
            return false;

        return true;
    }

    public static bool operator ==(HUB_Course x, HUB_Course y)
    {
        // ReferenceEquals avoids recursing into this operator. Two nulls are equal, null against
        // an instance is not, and a non-null x defers to Equals, which rejects a null y.
        if (ReferenceEquals(x, null))
        {
            return ReferenceEquals(y, null);
        }

        return x.Equals(y);
    }

    public static bool operator !=(HUB_Course x, HUB_Course y)
    {
        return !(x == y);
    }
}

[System.Serializable]
public class HUB_CourseWrapper
{
    public string public_id;
    public HUB_Course course;

    public override int GetHashCode()
    {
        int hash = 17;
        hash *= 17;
        if (public_id != null)
            hash += public_id.GetHashCode();

        hash *= 17;
        if (course != null)
            hash += course.GetHashCode();

        return hash;
    }

    public override bool Equals(object obj)
    {
        if (!(obj is HUB_CourseWrapper))
            return false;

        var other = obj as HUB_CourseWrapper;

        if (public_id != other.public_id)
            return false;

        // This goes through HUB_Course's operator, so two null courses count as equal and null
        // against non-null does not.
        if (other.course != course)
            return false;

        return true;
    }

    public static bool operator ==(HUB_CourseWrapper x, HUB_CourseWrapper y)
    {
        if (ReferenceEquals(x, null))
        {
            return ReferenceEquals(y, null);
        }

        return x.Equals(y);
    }

    public static bool operator !=(HUB_CourseWrapper x, HUB_CourseWrapper y)
    {
        return !(x == y);
    }
}

public class HUB_CourseList
{
    public HUB_CourseWrapper[] player_registrations;
    public string hub_download_url = string.Empty;

    public override int GetHashCode()
    {
        int hash = 17;
        hash *= 17;
        // The hash is order-sensitive, so the same registrations in a different order usually hash
        // differently, which matches Equals comparing by position. A null array adds nothing in
        // the loop.
        for (int i = 0; player_registrations != null && i < player_registrations.Length; i++)
        {
            hash += player_registrations[i].GetHashCode();
            hash *= 17;
        }
        hash += hub_download_url.GetHashCode();
        hash *= 17;

        return hash;
    }

    public override bool Equals(object obj)
    {
        if (!(obj is HUB_CourseList))
            return false;

        var other = obj as HUB_CourseList;

        if (hub_download_url != other.hub_download_url)
            return false;

        // Two null arrays are equal, and exactly one null array makes the lists unequal.
        if (other.player_registrations == null || player_registrations == null)
        {
            if (other.player_registrations == null && player_registrations == null)
                return true;

            return false;
        }

        if (other.player_registrations.Length != player_registrations.Length)
        {
            return false;
        }

        for (int i = 0; i < player_registrations.Length; i++)
        {
            // Uses the wrapper's == operator, comparing by value at each position.
            if (other.player_registrations[i] != player_registrations[i])
                return false;
        }

        return true;
    }

    public static bool operator ==(HUB_CourseList x, HUB_CourseList y)
    {
        if (ReferenceEquals(x, null))
        {
            return ReferenceEquals(y, null);
        }

        return x.Equals(y);
    }

    public static bool operator !=(HUB_CourseList x, HUB_CourseList y)
    {
        return !(x == y);
    }

    /// <summary>
    /// FromJsonOverwrite replaces only the fields present in the JSON and keeps the rest, which is
    /// why the login flow decodes into a newly constructed list.
    /// </summary>
    public void Decode (string text)
    {
        JsonUtility.FromJsonOverwrite(text, this);
    }

    public string Encode ()
    {
        return JsonUtility.ToJson(this);
    }

    public string FindValidPublicID ()
    {
        if (player_registrations != null)
        {
            foreach (HUB_CourseWrapper registrations in player_registrations)
            {
                // Returns the first non-null, non-empty public_id in array order, or null when the
                // array is null or none qualifies.
                if (registrations.public_id != null && registrations.public_id != string.Empty)
                {
                    return registrations.public_id;
                }
            }
        }

        return null;
    }

    public string FindFirstValidCourseMnemonic()
    {
        if (player_registrations != null)
        {
            foreach (HUB_CourseWrapper registrations in player_registrations)
            {
                // The first pass prefers registrations that have a public id and a course with a
                // non-null mnemonic. The second pass drops the public-id condition. For example,
                // with [{id empty, "A"}, {id "x", "B"}] the result is "B"; if neither entry has an
                // id, the result is "A".
                if (registrations.public_id != null && registrations.public_id != string.Empty)
                {
                    if (registrations.course != null && registrations.course.mnemonic != null)
                    {
                        return registrations.course.mnemonic;
                    }
                }
            }

            foreach (HUB_CourseWrapper registrations in player_registrations)
            {
                if (registrations.course != null)
                {
                    if (registrations.course.mnemonic != null)
                    {
                        return registrations.course.mnemonic;
                    }
                }
            }
        }

        return null;
    }
}
