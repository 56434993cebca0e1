/*
 * Holds a fixed course catalogue that is built in code. Each HUB_PanelDataItem records a course's
 * product code, mnemonic, app type, display text and launch settings, and its launch folder falls
 * back to the mnemonic. HUB_panelDataLookup keeps the full list and one client's list as static
 * fields. It pairs both lists with display names in companies, which has to be initialised after
 * them. Lookup resolves a mnemonic against the full list only.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

using UnityEngine.UI;


/// <summary>
/// Serializable lets Unity serialize these public fields when an item sits inside a component, and
/// Unity matches saved values by field name, so renaming a field loses values saved under the old
/// name.
/// </summary>
[Serializable]
public class HUB_PanelDataItem {
    /// <summary>
    /// Product code, which is not unique: all eight GDPR primer variants in data share gdpr_primer
    /// while their mnemonics differ.
    /// </summary>
    public string productCodeCode;
    /// <summary>
    /// Key that Lookup matches on; every entry in data has a distinct one.
    /// </summary>
    public string mnemonic;
    /// <summary>
    /// Entries here use CORE, NUDGE, PRIMER and PULSE_SURVEY.
    /// </summary>
    public APPTYPE type;
    /// <summary>
    /// Short title shown for the course; titles repeat, for example GDPR for the full regulation
    /// course and for every primer variant.
    /// </summary>
    public string courseText;
    public string courseExplanation;

    // these two are for launching your exe file
    public string folder; // defaults to the mnemonic
    public string commandLineParameters; // e.g --CourseMnemonic gdpr_primer

    /// <summary>
    /// For example the abc entry passes neither optional argument, giving folder abc and empty
    /// parameters, while gdpr_primer_ipr gives folder GDPR_Primer and parameters --CourseMnemonic
    /// gdpr_primer_ipr.
    /// </summary>
    public HUB_PanelDataItem(
         string productCodeCode
        , string mnemonic
        , APPTYPE type
        , string courseText
        , string courseExplanation
        , string folder = ""
        , string parameters = ""
        ) {
        this.productCodeCode = productCodeCode;
        this.mnemonic = mnemonic;
        this.type = type;
        this.courseText = courseText;
        this.courseExplanation = courseExplanation;
        // Null and the empty default both count as unset, so only a non-empty folder overrides the
        // mnemonic; a folder made of spaces is kept as given.
        if (folder != null && folder != string.Empty) {
            this.folder = folder;
        } else {
            this.folder = mnemonic;
        }
        // Parameters get no fallback, unlike folder: a null argument is stored as null, and an
        // omitted one stays an empty string.
        this.commandLineParameters = parameters;
    }
}

/// <summary>
/// Static course catalogue. data is the full list, FenvatroEvvotia is one client's subset, and
/// companies pairs display names with those lists.
/// </summary>
public class HUB_panelDataLookup {
    /// <summary>
    /// The constructor stores the list reference itself, so a Companies entry and the static list
    /// it was built from are the same object, and edits to one show in the other.
    /// </summary>
    public class Companies {
        public string name;
        public List<HUB_PanelDataItem> courses;
        public Companies(string name, List<HUB_PanelDataItem> courses) {
            this.name = name;
            this.courses = courses;
        }
    }

    /// <summary>
    /// Linear search of data only. It returns the first entry whose mnemonic matches exactly
    /// (case-sensitive), or null when none does. The client lists hold separate objects, so a match
    /// always comes from data, even for a mnemonic that also appears in FenvatroEvvotia.
    /// </summary>
    public static HUB_PanelDataItem Lookup(string mnemonic) {
        foreach (HUB_PanelDataItem item in data) {
            // String == is an ordinal comparison, so extra spaces or a different spelling never
            // match. A null argument finds nothing, because every entry here has a mnemonic.
            if (item.mnemonic == mnemonic) {
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// Full catalogue of 31 entries: 20 CORE courses, then Nudges, eight GDPR primer variants, the
    /// GARDAVEL primer and the Pulse Survey. Only the GDPR primers pass a folder and launch
    /// parameters, so every other entry uses its mnemonic as its folder.
    /// </summary>
    public static List<HUB_PanelDataItem> data = new List<HUB_PanelDataItem>{
        new HUB_PanelDataItem("abc", "abc", APPTYPE.CORE
        , "Anti bribery & corruption"
        , "This eLearning course covers Anti bribery & corruption."
        )
        , new HUB_PanelDataItem("amll", "amll", APPTYPE.CORE
        , "Anti Money Laundering"
        , "This eLearning course covers Anti Money Laundering."
        )
        , new HUB_PanelDataItem("approved_persons", "approved_persons", APPTYPE.CORE
        , "Approved Persons Regime"
        , "This course covers what you need to know about the approved persons regime for people who perform a controlled function."
        )
        , new HUB_PanelDataItem("cfa_2017", "cfa_2017", APPTYPE.CORE
        , "Criminal Finance Act 2017"
        , "Companies and partnerships that don't prevent tax evasion by members of staff or external agents are criminally liable, even if they are not involved or even unaware of it. Don't get caught out!"
        )
        , new HUB_PanelDataItem("client_assets", "client_assets", APPTYPE.CORE
        , "Client Assets (CASS)"
        , "This eLearning course covers Client Assets (CASS)."
        )
        , new HUB_PanelDataItem("complaints", "complaints", APPTYPE.CORE
        , "Complaints"
        , "This eLearning course covers how you should deal with client complaints."
        )
        , new HUB_PanelDataItem("conflicts", "conflicts", APPTYPE.CORE
        , "Conflicts of Interest"
        , "This course covers conflicts of interests and what you shoudl avoid."
        )
        , new HUB_PanelDataItem("cyber_security", "cyber_security", APPTYPE.CORE
        , "Cyber Security"
        , "This eLearning course covers Cyber Security."
        )
        , new HUB_PanelDataItem("data_protection", "data_protection", APPTYPE.CORE
        , "Data Protection Act"
        , "Core eLearning course on the Data Protection Act of 1998."
        )
        , new HUB_PanelDataItem("directors_and_officers", "directors_and_officers", APPTYPE.CORE
        , "Directors and Officers"
        , "This course covers the basics of what you need to know as a company director or officer."
        )
        , new HUB_PanelDataItem("discrimination", "discrimination", APPTYPE.CORE
        , "Equality & Diversity"
        , "This eLearning course covers Equality and Diversity."
        )
        , new HUB_PanelDataItem("ethics", "ethics", APPTYPE.CORE
        , "Ethics"
        , "This eLearning course covers Ethics."
        )
        , new HUB_PanelDataItem("fca_compliance_overview", "fca_compliance_overview", APPTYPE.CORE
        , "FCA Compliance Overview"
        , "This eLearning course covers FCA Compliance Overview."
        )
        , new HUB_PanelDataItem("financial_promotions", "financial_promotions", APPTYPE.CORE
        , "Financial Promotions"
        , "This eLearning course covers Financial Promotions."
        )
        , new HUB_PanelDataItem("fraud", "fraud", APPTYPE.CORE
        , "Fraud"
        , "This eLearning course covers what you should know about fraud."
        )
        , new HUB_PanelDataItem("general_data_protection_regulation", "general_data_protection_regulation", APPTYPE.CORE
        , "GDPR"
        , "This eLearning course covers General Data Protection Regulation."
        )
        , new HUB_PanelDataItem("market_abuse", "market_abuse", APPTYPE.CORE
        , "Market Abuse"
        , "This eLearning course covers what you should know about Market Abuse."
        )
        , new HUB_PanelDataItem("pci_front_of_house", "pci_front_of_house", APPTYPE.CORE
        , "PCI"
        , "This course covers the payment card industry requirements and fraud prevention for customer facing staff."
        )
        , new HUB_PanelDataItem("treating_customers_fairly", "treating_customers_fairly", APPTYPE.CORE
        , "Treating Customers Fairly"
        , "The FCA Treating Customers Fairly initiative aims to deliver six improved outcomes for retail consumers, and we should be focused on trying to achieve these outcomes."
        )
        , new HUB_PanelDataItem("whistleblowing", "whistleblowing", APPTYPE.CORE
        , "Whistleblowing"
        , "This eLearning course covers Whistleblowing."
        )
        , new HUB_PanelDataItem("nudges", "nudges", APPTYPE.NUDGE
        , "Nudges"
        , "Learn and retain Welbera procedures with Nudges, using 'spaced repetition' learning principles."
        )
        , new HUB_PanelDataItem("gdpr_primer", "gdpr_primer", APPTYPE.PRIMER
        , "GDPR"
        , "GDPR Primer is a quick fun game with practical examples of GDPR"
        , "GDPR_Primer"
        , "--CourseMnemonic gdpr_primer"
        )
        , new HUB_PanelDataItem("gdpr_primer", "gdpr_primer_ipr", APPTYPE.PRIMER
        , "GDPR"
        , "GDPR Primer is a quick fun game with practical examples of GDPR (IPR)"
        , "GDPR_Primer"
        , "--CourseMnemonic gdpr_primer_ipr"
        )
        , new HUB_PanelDataItem("gdpr_primer", "gdpr_primer_hal", APPTYPE.PRIMER
        , "GDPR"
        , "GDPR Primer is a quick fun game with practical examples of GDPR (HAL)"
        , "GDPR_Primer"
        , "--CourseMnemonic gdpr_primer_hal"
        )
        , new HUB_PanelDataItem("gdpr_primer", "gdpr_primer_bpr", APPTYPE.PRIMER
        , "GDPR"
        , "GDPR Primer is a quick fun game with practical examples of GDPR (BPR)"
        , "GDPR_Primer"
        , "--CourseMnemonic gdpr_primer_bpr"
        )
        , new HUB_PanelDataItem("gdpr_primer", "gdpr_primer_property", APPTYPE.PRIMER
        , "GDPR"
        , "GDPR Primer is a quick fun game with practical examples of GDPR (Property)"
        , "GDPR_Primer"
        , "--CourseMnemonic gdpr_primer_property"
        )
        , new HUB_PanelDataItem("gdpr_primer", "gdpr_primer_clts", APPTYPE.PRIMER
        , "GDPR"
        , "GDPR Primer is a quick fun game with practical examples of GDPR (CLTS)"
        , "GDPR_Primer"
        , "--CourseMnemonic gdpr_primer_clts"
        )
        , new HUB_PanelDataItem("gdpr_primer", "gdpr_primer_actls", APPTYPE.PRIMER
        , "GDPR"
        , "GDPR Primer is a quick fun game with practical examples of GDPR (All Central Teams and Legal Support)"
        , "GDPR_Primer"
        , "--CourseMnemonic gdpr_primer_actls"
        )
        , new HUB_PanelDataItem("gdpr_primer", "gdpr_primer_bsv", APPTYPE.PRIMER
        , "GDPR"
        , "GDPR Primer is a quick fun game with practical examples of GDPR (BSV)"
        , "GDPR_Primer"
        , "--CourseMnemonic gdpr_primer_bsv"
        )
        , new HUB_PanelDataItem("gardavel_primer", "gardavel_primer", APPTYPE.PRIMER
        , "GARDAVEL GDPR and Info Sec"
        , "GARDAVEL GDPR and Information Security Course. Do you know enough to keep our client happy?"
        )
        , new HUB_PanelDataItem("pulse", "pulse", APPTYPE.PULSE_SURVEY
        , "Pulse Survey"
        , "This is a short survey to help us learn from your experiences."
        )
    };

    /// <summary>
    /// Nine-entry client subset whose objects are new instances repeating the values of the
    /// matching data entries, so editing an entry in one list leaves the other unchanged. Only the
    /// base gdpr_primer variant is included.
    /// </summary>
    public static List<HUB_PanelDataItem> FenvatroEvvotia = new List<HUB_PanelDataItem>{
        new HUB_PanelDataItem("amll", "amll", APPTYPE.CORE
        , "Anti Money Laundering"
        , "This eLearning course covers Anti Money Laundering."
        )
        , new HUB_PanelDataItem("cyber_security", "cyber_security", APPTYPE.CORE
        , "Cyber Security"
        , "This eLearning course covers Cyber Security."
        )
        , new HUB_PanelDataItem("data_protection", "data_protection", APPTYPE.CORE
        , "Data Protection Act"
        , "Core eLearning course on the Data Protection Act of 1998."
        )
        , new HUB_PanelDataItem("discrimination", "discrimination", APPTYPE.CORE
        , "Equality & Diversity"
        , "This eLearning course covers Equality and Diversity."
        )
        , new HUB_PanelDataItem("general_data_protection_regulation", "general_data_protection_regulation", APPTYPE.CORE
        , "GDPR"
        , "This eLearning course covers General Data Protection Regulation."
        )
        , new HUB_PanelDataItem("nudges", "nudges", APPTYPE.NUDGE
        , "Nudges"
        , "Learn and retain Welbera procedures with Nudges, using 'spaced repetition' learning principles."
        )
        , new HUB_PanelDataItem("gdpr_primer", "gdpr_primer", APPTYPE.PRIMER
        , "GDPR"
        , "GDPR Primer is a quick fun game with practical examples of GDPR"
        , "GDPR_Primer"
        , "--CourseMnemonic gdpr_primer"
        )
        , new HUB_PanelDataItem("gardavel_primer", "gardavel_primer", APPTYPE.PRIMER
        , "GARDAVEL GDPR and Info Sec"
        , "GARDAVEL GDPR and Information Security Course. Do you know enough to keep our client happy?"
        )
        , new HUB_PanelDataItem("pulse", "pulse", APPTYPE.PULSE_SURVEY
        , "Pulse Survey"
        , "This is a short survey to help us learn from your experiences."
        )
    };

    /// <summary>
    /// Static initialisers run in source order, so data and FenvatroEvvotia are already built when
    /// this list captures them; moving this field above them would store null course lists. Index 0
    /// is the client entry and index 1 is All.
    /// </summary>
    public static List<HUB_panelDataLookup.Companies> companies = new List<HUB_panelDataLookup.Companies>{
         new HUB_panelDataLookup.Companies("Fenvatro & Evvotia", FenvatroEvvotia)
        ,new HUB_panelDataLookup.Companies("All", data)
    };
}
