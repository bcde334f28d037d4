/*
 * Plain data holder pairing one role string with a list of names.
 */
using System.Collections.Generic;

public class CreditsDataEntry
{
    public List<string> DataNames { get; set; }

    public string DataRole { get; set; }
}
