/*
 * Plain data holder: a title, credit entries and legal text lines.
 */
using System.Collections.Generic;

public class CreditsData
{
    public string Title { get; set; }

    public List<CreditsDataEntry> CreditsDataEntry { get; set; } 

    public List<string> LegalEntries { get; set; } 
}
