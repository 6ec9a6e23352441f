/*
 * Runs a two-stage search for public works. First, a cascade of pickers narrows the local
 * IXVONIXModel table from district, to urban or rural, to block or urban area, to panchayat or
 * ward; that last choice yields an area code, and GetSchemes downloads the area's works into the
 * ViewSchemesModel store. Six filter pickers, E6 to E11, then narrow one another: each selection
 * handler builds a SQL condition term, merges it into the shared whereclause string with help from
 * getBetween, and refills the other pickers with the grouped values that still match. A stored row
 * whose filter columns read " All" acts as a reset choice that empties the shared clause. The
 * fields p6 to p11 and firstselected carry state between handler calls, so a handler's result
 * depends on which filters were chosen earlier and in what order. View_Scheme rebuilds its own
 * clause from the pickers' current indices and opens ViewSchemesPage, which means the steps must
 * follow the cascade order from district to download to filters.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace IXVONIX
{
	public partial class SchemePage : ContentPage
	{
	    /// <summary>
	    /// Store of downloaded works, read by every filter query and by the view button. GetSchemes
	    /// assigns a new instance before each download, and the handlers reach it through this
	    /// field on every call, so they query whichever instance was set last.
	    /// </summary>
	    private ViewSchemesDatabase viewSchemesDatabase;
	    /// <summary>
	    /// Holds the area reference table IXVONIXModel. It feeds the district, urban or rural,
	    /// block and ward pickers, and the area-code lookup that runs when a ward or panchayat is
	    /// picked.
	    /// </summary>
	    private IXVONIXDatabase ixvoNixDatabase;
	    /// <summary>
	    /// Service address for the chosen area's works. The ward handler sets it just before
	    /// calling GetSchemes, which sends it on both request attempts. It stays null until the
	    /// first ward or panchayat has been picked.
	    /// </summary>
	    private string GeneratedURL;
	    /// <summary>
	    /// SQL condition text shared by the six filter handlers and placed after "where" in their
	    /// picker queries. It holds terms such as Year = '2020' and SubHead = 'Roads' joined by "
	    /// and". Any " All" choice empties it, and View_Scheme never reads it.
	    /// </summary>
	    private string whereclause;
	    /// <summary>
	    /// Year term last built by the E6 handler, or the marker "again" after a re-selection; p7
	    /// to p11 do the same for the other five filters. Each handler reassigns its own term
	    /// before testing for "again", so a value left over from an earlier call never decides the
	    /// branch.
	    /// </summary>
	    private string p6;
	    private string p7;
	    private string p8;
	    private string p9;
	    private string p10;
	    private string p11;
	    /// <summary>
	    /// Names the term, "p6" to "p11", that opened the clause without a leading " and". It is
	    /// set only where a handler starts the clause fresh, and the " All" resets leave it as it
	    /// is, so it keeps the last opener until another handler starts a new clause.
	    /// </summary>
	    private string firstselected;
	    /// <summary>
	    /// Raw response text from the latest download, held between the awaited read and the JSON
	    /// parse in GetSchemes.
	    /// </summary>
	    private string Jsonitem;

        /// <summary>
        /// Builds the page, fills the district picker at once and attaches every selection handler.
        /// Nothing is downloaded until a ward or panchayat is picked.
        /// </summary>
        public SchemePage ()
		{
            // Loads the XAML and creates the named controls such as E1, L2 and TopLabel, so it
            // must run before any line below touches them.
            InitializeComponent ();

		 
            // The clause and term fields start as empty strings, so the first handler call can
            // concatenate onto them and call Contains or Count without meeting null.
            whereclause = "";
            p6 = "";
            p7 = "";
            p8 = "";
            p9 = "";
            p10 = "";
            p11 = "";

		    TopImage.Source = "Srchscheme";
		    TopLabel.Text = "View & Rate Works";

            // Both stores are created before any query runs: the district list just below reads
            // ixvoNixDatabase here in the constructor, and the filter handlers read
            // viewSchemesDatabase later.
            ixvoNixDatabase = new IXVONIXDatabase();
            viewSchemesDatabase = new ViewSchemesDatabase();

		    // Grouping by DistrictName gives one picker entry per district, alphabetically.
		    var dis = ixvoNixDatabase.GetSMISDATATOLIST("select DistrictName from IXVONIXModel group by DistrictName order by DistrictName").ToList();
            E1.ItemsSource = dis;
            // The picker shows each row's DistrictName, and its Items hold that display text.
            // Later handlers read that text back with Items[SelectedIndex] and place it in SQL
            // literals.
            E1.ItemDisplayBinding = new Binding("DistrictName");
            // Runs on each district change. It rebuilds the urban or rural list and clears the six
            // work filters, but leaves the block and ward pickers as they are.
            E1.SelectedIndexChanged += (sender, args) =>
		    {
		        // A null selection gives nothing to look up, so the handler stops before touching
		        // the next level.
		        if (E1.SelectedItem == null) return;
		        // The urban/rural choices come from every row, not just the picked district.
		        // Descending order puts "Urban" before "Rural".
		        var dis2 = ixvoNixDatabase.GetSMISDATATOLIST("select RorU from IXVONIXModel where RorU notnull group by RorU order by RorU desc")
		            .ToList();
		        // The RorU values become E2's items. The E2 handler compares the chosen text with
		        // "Urban" exactly, so the spelling stored in this column decides which branch
		        // runs.
		        E2.ItemsSource = dis2;
		        E2.ItemDisplayBinding = new Binding("RorU");
                // The urban or rural picker and its label are made visible here, so they appear
                // once a district has been chosen.
                E2.IsVisible = true;
                L2.IsVisible = true;
		        // Changing the district invalidates any filter chosen for the old area's works.
		        E6.SelectedItem = null;
		        E7.SelectedItem = null;
		        E8.SelectedItem = null;
		        E9.SelectedItem = null;
		        E10.SelectedItem = null;
		        E11.SelectedItem = null;

            };
            // Runs when urban or rural is chosen. It relabels the next two levels for that kind of
            // area and fills the block or area list for the chosen district.
            E2.SelectedIndexChanged += (sender, args) =>
            {
                // If the district or the urban/rural choice is cleared, the block selection is
                // cleared too so no stale area stays picked.
                if (E1.SelectedItem == null || E2.SelectedItem == null)
                {
                    E3.SelectedItem = null;
                    return;
                }
                // SelectedIndex points into Items, whose entries are the RorU display texts the
                // district handler set.
                var i = E2.SelectedIndex;
                // The chosen text decides the 'U' or 'R' code used to query blocks. Only the exact
                // text "Urban" selects urban areas and anything else is treated as rural.
                if (E2.Items[i].ToString() == "Urban")
                {
                    // E3 and E4 serve both kinds of area, so their labels and titles are switched
                    // here. L3.Text and L4.Text also become part of the headings passed to
                    // ViewSchemesPage, and L4.Text names the missing level in View_Scheme's alert.
                    L3.Text = "Urban Area";
                    E3.Title = "Select Area";
                    L4.Text = "Ward";
                    E4.Title = "Select Ward";
                    // The query keeps only rows coded 'U' in RuralUrban that belong to the picked
                    // district. escapeSql keeps a quote in the name from ending the literal; for
                    // example St. Mary's is sent as St. Mary''s.
                    var dis3 = ixvoNixDatabase
                        .GetSMISDATATOLIST("select distinct BlockUrbanName from IXVONIXModel where IXVONIXModel.RuralUrban = 'U' and DistrictName = '"+ escapeSql(E1.Items[E1.SelectedIndex]) +"' order by BlockUrbanName").ToList();
                    E3.ItemsSource = dis3;
                    E3.ItemDisplayBinding = new Binding("BlockUrbanName");

                }
                else
                {
                    // Rural choice: level three becomes Block and level four Panchayat, and the
                    // block query below uses the 'R' code with the same district condition.
                    L3.Text = "Block";
                    E3.Title = "Select Block";
                    L4.Text = "Panchayat";
                    E4.Title = "Select Panchayat";
                    var dis3 = ixvoNixDatabase
                        .GetSMISDATATOLIST("select distinct BlockUrbanName from IXVONIXModel where IXVONIXModel.RuralUrban = 'R' and DistrictName = '" + escapeSql(E1.Items[E1.SelectedIndex]) + "' order by BlockUrbanName").ToList();
                    E3.ItemsSource = dis3;
                    E3.ItemDisplayBinding = new Binding("BlockUrbanName");
                }
                // The block or area picker appears only after both earlier levels are set, because
                // the early return above skips this line when either is empty.
                E3.IsVisible = true;
                L3.IsVisible = true;
                // A new urban or rural choice clears the six work filters, as the district handler
                // does.
                E6.SelectedItem = null;
                E7.SelectedItem = null;
                E8.SelectedItem = null;
                E9.SelectedItem = null;
                E10.SelectedItem = null;
                E11.SelectedItem = null;
            };
            // Runs when a block or urban area is chosen and fills the ward or panchayat list for
            // it.
            E3.SelectedIndexChanged += (sender, args) =>
            {
                // The ward list depends on all three earlier levels, so it is cleared if any of
                // them is empty.
                if (E1.SelectedItem == null || E2.SelectedItem == null|| E3.SelectedItem == null)
                {
                    E4.SelectedItem = null;
                    return;
                }
                // Ward names are looked up by the chosen block's display text and sorted
                // alphabetically, so E3's items must match BlockUrbanName exactly for rows to be
                // found.
                var dis3 = ixvoNixDatabase
                    .GetSMISDATATOLIST("select PanchayatUrbanWardName from IXVONIXModel where BlockUrbanName = '"+ escapeSql(E3.Items[E3.SelectedIndex]) + "' order by PanchayatUrbanWardName").ToList();
                E4.ItemsSource = dis3;
                E4.ItemDisplayBinding = new Binding("PanchayatUrbanWardName");
                // Showing E4 lets the user reach the ward handler, which is what starts the
                // download.
                E4.IsVisible = true;
                L4.IsVisible = true;
                E6.SelectedItem = null;
                E7.SelectedItem = null;
                E8.SelectedItem = null;
                E9.SelectedItem = null;
                E10.SelectedItem = null;
                E11.SelectedItem = null;
            };

            // Runs when a ward or panchayat is chosen. This is the only place that sets
            // GeneratedURL and calls GetSchemes, so every download follows a choice made here.
            E4.SelectedIndexChanged += (sender, args) =>
            {
                // All four levels must be set, because the lookup below uses the ward and block
                // names and View_Scheme later prints the district, block and ward texts.
                if (E1.SelectedItem == null || E2.SelectedItem == null || E3.SelectedItem == null || E4.SelectedItem == null) return;
                // The area code is looked up by ward name and block together because the same ward
                // or panchayat name can recur under different blocks.
                var GenUIDOf = ixvoNixDatabase
                    .custom("select areacode from IXVONIXModel where PanchayatUrbanWardName = '"+ escapeSql(E4.Items[E4.SelectedIndex]) +"' and BlockUrbanName = '"+ escapeSql(E3.Items[E3.SelectedIndex]) +"'")
                    .ToList();
                // The service returns works for one area code. ElementAt(0) needs at least one
                // matching row in IXVONIXModel, or it throws.
                GeneratedURL = ServiceAddress.Of("https://schemeportal.example/ixvonix/IxvonixWebService.svc/GetSchemes?areaCode=" +
                               GenUIDOf.ElementAt(0).AreaCode);
                // The built address is also written to the console output.
                Console.WriteLine(GeneratedURL);

                // The filter selections belong to the previous area's works and are cleared before
                // the new download replaces them.
                E6.SelectedItem = null;
                E7.SelectedItem = null;
                E8.SelectedItem = null;
                E9.SelectedItem = null;
                E10.SelectedItem = null;
                E11.SelectedItem = null;
                // GetSchemes is async void, so this handler returns before the download finishes
                // and the pickers are filled later.
                GetSchemes();
            };
		    // Runs when a year is chosen. It merges a Year term into whereclause, then refills the
		    // other filter pickers with the values that still occur under the new clause, so each
		    // choice narrows the others.
		    E6.SelectedIndexChanged += (sender, args) =>
		    {
		        // Setting SelectedItem to null elsewhere raises this event again, so a null
		        // selection is ignored.
		        if (E6.SelectedItem == null) return;

		        // Picking the "All" row clears the whole filter clause and every other filter,
		        // then refills each picker with all values.
		        if (E6.Items[E6.SelectedIndex].ToString() == " All")
		        {
		            whereclause = "";
		            // Each null assignment raises that picker's own handler. Those handlers stop
		            // at their null guards, so this clearing builds no clause.
		            E7.SelectedItem = null;
		            E8.SelectedItem = null;
		            E9.SelectedItem = null;
		            E10.SelectedItem = null;
		            // E6 is cleared last, after its own list value has been used, so the re-raised
		            // event hits the null guard and stops.
		            E6.SelectedItem = null;
		            // With the clause empty, each list is rebuilt from the whole store with no
		            // where part, which brings back every value including " All".
		            E7.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select SubHead from ViewSchemesModel group by SubHead order by SubHead").ToList();
		            E7.ItemDisplayBinding = new Binding("SubHead");
		            E8.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select SchemeHead from ViewSchemesModel group by SchemeHead  order by SchemeHead").ToList();
		            E8.ItemDisplayBinding = new Binding("SchemeHead");
		            E9.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select ExecutingAgency from ViewSchemesModel group by ExecutingAgency  order by ExecutingAgency").ToList();
		            E9.ItemDisplayBinding = new Binding("ExecutingAgency");
		            E10.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select WorkType from ViewSchemesModel group by WorkType order by WorkType").ToList();
		            E10.ItemDisplayBinding = new Binding("WorkType");
                    E11.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select Status from ViewSchemesModel where status notnull group by Status order by Status").ToList();
                    E11.ItemDisplayBinding = new Binding("Status");

                    return;
                }

		        // When no other filter is set, this year becomes the first clause term with no
		        // leading " and", and firstselected records that.
		        if (E7.SelectedItem == null & E8.SelectedItem == null & E9.SelectedItem == null & E10.SelectedItem == null & E11.SelectedItem == null)
                {
                    // Worked example: with no other filter set, picking 2020 gives p6 = "Year =
                    // '2020'", and the clause becomes exactly that, with no leading " and".
                    p6 = "Year = '" + escapeSql(E6.Items[E6.SelectedIndex]) + "'";
                    whereclause = p6;
                    
                    firstselected = "p6";
                }

                else
                {
                    // If another filter is already set, the year is appended as an " and" term.
                    p6 = " and Year = '" + escapeSql(E6.Items[E6.SelectedIndex]) + "'";


                    // Taken when the year opened the clause and a year is picked again while other
                    // filters are also set. The branch ends with p6 set to "again", so every other
                    // list is refreshed below.
                    if (firstselected == "p6")
                    {
                        whereclause.Replace(getBetween(whereclause, "Year", " and"), "Year = '" + E6.Items[E6.SelectedIndex] +
                                      "' and");
                        // "again" marks a re-selection of a filter already in the clause, so every
                        // other list is refreshed below.
                        p6 = "again";
                    }

                    else if (getBetween(whereclause, " and Year", "'").Count() != 0)
                    {
                        // Worked example: with whereclause = "SubHead = 'Roads' and Year =
                        // '2020'", getBetween with an empty start returns the prefix "SubHead =
                        // 'Roads'". The new term " and Year = '2021'" is then appended, giving
                        // "SubHead = 'Roads' and Year = '2021'".
                        whereclause = getBetween(whereclause, "", " and Year");
                        whereclause += p6;
                        p6 = "again";
                    }

                    else
                    {
                        // First time the year joins an existing clause: "SubHead = 'Roads'"
                        // becomes "SubHead = 'Roads' and Year = '2020'". p6 keeps that term, so
                        // the per-column checks below decide which lists are refilled.
                        whereclause += p6;

                    }
                }

                // An empty clause would leave the queries below ending in a bare "where", so it
                // stops here.
                if (whereclause.Count() == 0) return;
                // On a re-selection, each of the other filter lists is rebuilt under the changed
                // clause, including lists whose column is already in it, and the handler returns
                // without the per-column checks.
                if (p6 == "again")
                {
                    // The " or Year = ' All'" condition keeps the "All" row in each narrowed list
                    // so the user can still reset.
                    E7.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select SubHead from ViewSchemesModel where " +
                                                                          whereclause +
                                                                          " or Year = ' All' group by SubHead order by SubHead"
                    ).ToList();
                    E7.ItemDisplayBinding = new Binding("SubHead");
                    E8.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select SchemeHead from ViewSchemesModel where " +
                                                                          whereclause +
                                                                          " or Year = ' All'  group by SchemeHead  order by SchemeHead"
                    ).ToList();
                    E8.ItemDisplayBinding = new Binding("SchemeHead");
                    E9.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select ExecutingAgency from ViewSchemesModel where " +
                                                                          whereclause +
                                                                          " or Year = ' All'  group by ExecutingAgency  order by ExecutingAgency"
                    ).ToList();
                    E9.ItemDisplayBinding = new Binding("ExecutingAgency");
                    E10.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select WorkType from ViewSchemesModel where " +
                                                                           whereclause + " or Year = ' All' group by WorkType order by WorkType"
                    ).ToList();
                    E10.ItemDisplayBinding = new Binding("WorkType");
                    // Wherever the status list is refilled on this page, its query ignores
                    // whereclause and lists every non-null status.
                    E11.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select Status from ViewSchemesModel where status notnull group by Status order by Status").ToList();
                    E11.ItemDisplayBinding = new Binding("Status");
                    return;

                }

                // Lists whose column already appears in the clause are not refilled, so an active
                // choice stays in its picker. The check is a plain substring test on the clause
                // text.
                if (whereclause.Contains("SubHead") == false)
                {
                    // Example: after picking year 2020 alone, this runs "select SubHead from
                    // ViewSchemesModel where Year = '2020' or Year = ' All' group by SubHead order
                    // by SubHead", which gives one entry per sub scheme.
                    E7.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select SubHead from ViewSchemesModel where " +
                                                                          whereclause +
                                                                          " or Year = ' All' group by SubHead order by SubHead"
                    ).ToList();
                    E7.ItemDisplayBinding = new Binding("SubHead");

                }

                // SchemeHead and SubHead are tested as separate words. Neither contains the other,
                // so a term for one column never stops the other column's list from being
                // refilled.
                if (whereclause.Contains("SchemeHead") == false)
                {
                    E8.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select SchemeHead from ViewSchemesModel where " +
                                                                          whereclause +
                                                                          " or Year = ' All'  group by SchemeHead  order by SchemeHead"
                    ).ToList();
                    E8.ItemDisplayBinding = new Binding("SchemeHead");
                }

                if (whereclause.Contains("ExecutingAgency") == false)
                {

                    E9.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select ExecutingAgency from ViewSchemesModel where " +
                                                                          whereclause +
                                                                          " or Year = ' All'  group by ExecutingAgency  order by ExecutingAgency"
                    ).ToList();
                    E9.ItemDisplayBinding = new Binding("ExecutingAgency");
                }

                // The work-type list is narrowed like the others unless a WorkType term is already
                // in the clause, in which case the current choice stays in the picker.
                if (whereclause.Contains("WorkType") == false)
                {
                    E10.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select WorkType from ViewSchemesModel where " +
                                                                           whereclause +
                                                                           " or Year = ' All' group by WorkType order by WorkType"
                    ).ToList();
                    E10.ItemDisplayBinding = new Binding("WorkType");
                }

                if (whereclause.Contains("Status") == false)
                {
                    // The status list is never narrowed by the other filters and always shows
                    // every non-null status.
                    E11.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select Status from ViewSchemesModel where status notnull group by Status order by Status").ToList();
                    E11.ItemDisplayBinding = new Binding("Status");
                }
                
            };
            // Runs when a sub scheme is chosen. It merges a SubHead term into whereclause by the
            // same steps as the year handler, with E7 and E6 trading places.
            E7.SelectedIndexChanged += (sender, args) =>
            {
                if (E7.SelectedItem == null) return;

                // This handler follows the same pattern as the year handler, with SubHead as its
                // column and p7 as its term.
                if (E7.Items[E7.SelectedIndex].ToString() == " All")
                {
                    whereclause = "";
                    // Clearing the other filters raises their handlers, and each returns at its
                    // null guard.
                    E6.SelectedItem = null;
                    E8.SelectedItem = null;
                    E9.SelectedItem = null;
                    E10.SelectedItem = null;
                    E7.SelectedItem = null;
                    // After the reset, the year list is rebuilt in descending order, the same
                    // order GetSchemes uses, while the other lists stay ascending.
                    E6.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select Year from ViewSchemesModel group by Year order by Year desc").ToList();
                    E6.ItemDisplayBinding = new Binding("Year");
                    E8.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select SchemeHead from ViewSchemesModel group by SchemeHead  order by SchemeHead").ToList();
                    E8.ItemDisplayBinding = new Binding("SchemeHead");
                    E9.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select ExecutingAgency from ViewSchemesModel group by ExecutingAgency  order by ExecutingAgency").ToList();
                    E9.ItemDisplayBinding = new Binding("ExecutingAgency");
                    E10.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select WorkType from ViewSchemesModel group by WorkType order by WorkType").ToList();
                    E10.ItemDisplayBinding = new Binding("WorkType");
                    E11.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select Status from ViewSchemesModel where status notnull group by Status order by Status").ToList();
                    E11.ItemDisplayBinding = new Binding("Status");
                    return;
                }

                // The sub scheme becomes the first clause term only when no other filter is
                // picked.
                if (E6.SelectedItem == null & E8.SelectedItem == null & E9.SelectedItem == null & E10.SelectedItem == null & E11.SelectedItem == null)
                {
                    // Example: picking Roads with no other filter set makes the clause exactly
                    // "SubHead = 'Roads'" and records p7 as the opener.
                    p7 = "SubHead = '" + escapeSql(E7.Items[E7.SelectedIndex]) + "'";
                    whereclause = p7;
                    firstselected = "p7";
                }

                else
                {
                    p7 = " and SubHead = '" + escapeSql(E7.Items[E7.SelectedIndex]) + "'";

                    // Taken when SubHead opened the clause and is picked again while other filters
                    // are set. p7 becomes "again", so every other list is rebuilt below.
                    if (firstselected == "p7")
                    {
                        whereclause.Replace(getBetween(whereclause, "SubHead", " and"), "SubHead = '" + E7.Items[E7.SelectedIndex] +
                                      "' and");
                        p7 = "again";
                    }

                    else if (getBetween(whereclause, " and SubHead", "'").Count() != 0)
                    {
                        // Example: "Year = '2020' and SubHead = 'Roads'" is cut back to "Year =
                        // '2020'", then " and SubHead = 'Bridges'" is appended when Bridges is
                        // picked.
                        whereclause = getBetween(whereclause, "", " and SubHead");
                        whereclause += p7;
                        p7 = "again";
                    }

                    else
                    {
                        // A first SubHead term joins with a leading " and" after whatever terms
                        // the clause already holds.
                        whereclause += p7;
                    }
                }
                
                if (whereclause.Count() == 0) return;
                if (p7 == "again")
                {
                    // On re-selection the year list is rebuilt under the new clause and keeps its
                    // descending order.
                    E6.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select Year from ViewSchemesModel where " +
                                                                          whereclause +
                                                                          " or Year = ' All' group by Year order by Year desc"
                    ).ToList();
                    E6.ItemDisplayBinding = new Binding("Year");
                    E8.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select SchemeHead from ViewSchemesModel where " +
                                                                          whereclause +
                                                                          " or Year = ' All'  group by SchemeHead  order by SchemeHead"
                    ).ToList();
                    E8.ItemDisplayBinding = new Binding("SchemeHead");
                    E9.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select ExecutingAgency from ViewSchemesModel where " +
                                                                          whereclause +
                                                                          " or Year = ' All'  group by ExecutingAgency  order by ExecutingAgency"
                    ).ToList();
                    E9.ItemDisplayBinding = new Binding("ExecutingAgency");
                    E10.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select WorkType from ViewSchemesModel where " +
                                                                           whereclause + " or Year = ' All' group by WorkType order by WorkType"
                    ).ToList();
                    E10.ItemDisplayBinding = new Binding("WorkType");
                    E11.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select Status from ViewSchemesModel where status notnull group by Status order by Status").ToList();
                    E11.ItemDisplayBinding = new Binding("Status");
                    return;

                }

                // Year is matched as a substring of the clause, so any term already naming Year
                // leaves the year list unchanged.
                if (whereclause.Contains("Year") == false)
                {
                    E6.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select Year from ViewSchemesModel where " +
                                                                          whereclause +
                                                                          " or Year = ' All' group by Year order by Year desc"
                    ).ToList();
                    E6.ItemDisplayBinding = new Binding("Year");
                }

                if (whereclause.Contains("SchemeHead") == false)
                {
                    E8.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select SchemeHead from ViewSchemesModel where " +
                                                                          whereclause +
                                                                          " or Year = ' All'  group by SchemeHead  order by SchemeHead"
                    ).ToList();
                    E8.ItemDisplayBinding = new Binding("SchemeHead");
                }

                if (whereclause.Contains("ExecutingAgency") == false)
                {
                    E9.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select ExecutingAgency from ViewSchemesModel where " +
                                                                          whereclause +
                                                                          " or Year = ' All'  group by ExecutingAgency  order by ExecutingAgency"
                    ).ToList();
                    E9.ItemDisplayBinding = new Binding("ExecutingAgency");
                }

                if (whereclause.Contains("WorkType") == false)
                {
                    E10.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select WorkType from ViewSchemesModel where " +
                                                                           whereclause +
                                                                           " or Year = ' All' group by WorkType order by WorkType"
                    ).ToList();
                    E10.ItemDisplayBinding = new Binding("WorkType");
                }

                // Status appears in the clause only after a status choice. Until then the status
                // list is rebuilt here, unfiltered.
                if (whereclause.Contains("Status") == false)
                {
                    E11.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select Status from ViewSchemesModel where status notnull group by Status order by Status").ToList();
                    E11.ItemDisplayBinding = new Binding("Status");
                }
                

            };
            // Runs when a scheme head is chosen. The merge and refresh steps match the year and
            // sub scheme handlers, with E8, SchemeHead and p8 in their place.
            E8.SelectedIndexChanged += (sender, args) =>
            {
                if (E8.SelectedItem == null) return;

                // This handler follows the same pattern for SchemeHead, with p8 as its term.
                if (E8.Items[E8.SelectedIndex].ToString() == " All")
                {
                    whereclause = "";
                    E7.SelectedItem = null;
                    E6.SelectedItem = null;
                    E9.SelectedItem = null;
                    E10.SelectedItem = null;
                    E8.SelectedItem = null;
                    // After the reset, each of the other lists, year included, is rebuilt from all
                    // stored rows. The scheme head list keeps its items and only loses its
                    // selection.
                    E6.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select Year from ViewSchemesModel group by Year order by Year desc").ToList();
                    E6.ItemDisplayBinding = new Binding("Year");
                    E7.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select SubHead from ViewSchemesModel group by SubHead order by SubHead").ToList();
                    E7.ItemDisplayBinding = new Binding("SubHead");
                    E9.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select ExecutingAgency from ViewSchemesModel group by ExecutingAgency  order by ExecutingAgency").ToList();
                    E9.ItemDisplayBinding = new Binding("ExecutingAgency");
                    E10.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select WorkType from ViewSchemesModel group by WorkType order by WorkType").ToList();
                    E10.ItemDisplayBinding = new Binding("WorkType");
                    E11.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select Status from ViewSchemesModel where status notnull group by Status order by Status").ToList();
                    E11.ItemDisplayBinding = new Binding("Status");
                    return;
                }

                // Single & evaluates all five null checks. The head starts a new clause only when
                // every one of the other five pickers is empty.
                if (E6.SelectedItem == null & E7.SelectedItem == null & E9.SelectedItem == null & E10.SelectedItem == null & E11.SelectedItem == null)
                {
                    // Example: with nothing else picked, choosing a head named Health gives the
                    // clause "SchemeHead = 'Health'" with p8 recorded as opener.
                    p8 = "SchemeHead = '" + escapeSql(E8.Items[E8.SelectedIndex]) + "'";
                    whereclause = p8;
                    firstselected = "p8";
                }

                else
                {
                    p8 = " and SchemeHead = '" + escapeSql(E8.Items[E8.SelectedIndex]) + "'";

                    // Re-pick of the opening SchemeHead term while other filters are set. p8
                    // becomes "again" so every other list is rebuilt.
                    if (firstselected == "p8")
                    {
                        whereclause.Replace(getBetween(whereclause, "SchemeHead", " and"), "SchemeHead = '" + E8.Items[E8.SelectedIndex] +
                                      "' and");
                        p8 = "again";
                    }

                    else if (getBetween(whereclause, " and SchemeHead", "'").Count() != 0)
                    {
                        // getBetween with an empty start returns the clause up to " and
                        // SchemeHead", and the fresh SchemeHead term is appended after that
                        // prefix.
                        whereclause = getBetween(whereclause, "", " and SchemeHead");
                        whereclause += p8;
                        p8 = "again";
                    }

                    else
                    {
                        // Otherwise the SchemeHead term is added at the end of the existing
                        // clause.
                        whereclause += p8;
                    }
                }

                if (whereclause.Count() == 0) return;
                // On re-selection the year list is among the lists rebuilt under the new clause,
                // unlike the per-column path, which skips it when Year is already present.
                if (p8 == "again")
                {
                    E7.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select SubHead from ViewSchemesModel where " +
                                                                          whereclause +
                                                                          " or Year = ' All' group by SubHead order by SubHead"
                    ).ToList();
                    E7.ItemDisplayBinding = new Binding("SubHead");
                    E6.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select Year from ViewSchemesModel where " +
                                                                          whereclause +
                                                                          " or Year = ' All' group by Year  order by Year desc"
                    ).ToList();
                    E6.ItemDisplayBinding = new Binding("Year");
                    E9.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select ExecutingAgency from ViewSchemesModel where " +
                                                                          whereclause +
                                                                          " or Year = ' All'  group by ExecutingAgency  order by ExecutingAgency"
                    ).ToList();
                    E9.ItemDisplayBinding = new Binding("ExecutingAgency");
                    E10.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select WorkType from ViewSchemesModel where " +
                                                                           whereclause + " or Year = ' All' group by WorkType order by WorkType"
                    ).ToList();
                    E10.ItemDisplayBinding = new Binding("WorkType");
                    E11.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select Status from ViewSchemesModel where status notnull group by Status order by Status").ToList();
                    E11.ItemDisplayBinding = new Binding("Status");
                    return;

                }

                // Year is refilled only if no Year term is in the clause yet, so a chosen year
                // stays visible in its picker.
                if (whereclause.Contains("Year") == false)
                {
                    E6.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select Year from ViewSchemesModel where " +
                                                                          whereclause +
                                                                          " or Year = ' All'  group by Year  order by Year desc"
                    ).ToList();
                    E6.ItemDisplayBinding = new Binding("Year");
                }

                if (whereclause.Contains("SubHead") == false)
                {
                    E7.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select SubHead from ViewSchemesModel where " +
                                                                          whereclause +
                                                                          " or Year = ' All' group by SubHead order by SubHead"
                    ).ToList();
                    E7.ItemDisplayBinding = new Binding("SubHead");
                }

                if (whereclause.Contains("ExecutingAgency") == false)
                {
                    E9.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select ExecutingAgency from ViewSchemesModel where " +
                                                                          whereclause +
                                                                          " or Year = ' All'  group by ExecutingAgency  order by ExecutingAgency"
                    ).ToList();
                    E9.ItemDisplayBinding = new Binding("ExecutingAgency");
                }

                if (whereclause.Contains("WorkType") == false)
                {
                    E10.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select WorkType from ViewSchemesModel where " +
                                                                           whereclause +
                                                                           " or Year = ' All' group by WorkType order by WorkType"
                    ).ToList();
                    E10.ItemDisplayBinding = new Binding("WorkType");
                }

                if (whereclause.Contains("Status") == false)
                {
                    E11.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select Status from ViewSchemesModel where status notnull group by Status order by Status").ToList();
                    E11.ItemDisplayBinding = new Binding("Status");
                }
                

            };
            // Runs when an executing agency is chosen. The same merge and refresh steps apply,
            // with E9, ExecutingAgency and p9.
            E9.SelectedIndexChanged += (sender, args) =>
            {
                if (E9.SelectedItem == null) return;

                // This handler follows the same pattern for ExecutingAgency, with p9 as its term.
                if (E9.Items[E9.SelectedIndex].ToString() == " All")
                {
                    whereclause = "";
                    E6.SelectedItem = null;
                    E8.SelectedItem = null;
                    E7.SelectedItem = null;
                    E10.SelectedItem = null;
                    E9.SelectedItem = null;
                    // The reset rebuilds the year, sub scheme, head, work type and status lists
                    // from the whole store.
                    E6.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select Year from ViewSchemesModel group by Year order by Year desc").ToList();
                    E6.ItemDisplayBinding = new Binding("Year");
                    E7.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select SubHead from ViewSchemesModel group by SubHead order by SubHead").ToList();
                    E7.ItemDisplayBinding = new Binding("SubHead");
                    E8.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select SchemeHead from ViewSchemesModel group by SchemeHead  order by SchemeHead").ToList();
                    E8.ItemDisplayBinding = new Binding("SchemeHead");
                    E10.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select WorkType from ViewSchemesModel group by WorkType order by WorkType").ToList();
                    E10.ItemDisplayBinding = new Binding("WorkType");
                    E11.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select Status from ViewSchemesModel where status notnull group by Status order by Status").ToList();
                    E11.ItemDisplayBinding = new Binding("Status");
                    return;
                }

                // The agency opens the clause only when every other filter picker is empty,
                // checked with single & as in the other handlers.
                if (E6.SelectedItem == null & E7.SelectedItem == null & E8.SelectedItem == null & E10.SelectedItem == null & E11.SelectedItem == null)
                {
                    // Example: choosing an agency named Board with no other filter gives the
                    // clause "ExecutingAgency = 'Board'" and records p9 as opener.
                    p9 = "ExecutingAgency = '" + escapeSql(E9.Items[E9.SelectedIndex]) + "'";
                    whereclause = p9;
                    firstselected = "p9";
                }

                else
                {
                    p9 = " and ExecutingAgency = '" + escapeSql(E9.Items[E9.SelectedIndex]) + "'";

                    // Taken when the agency opened the clause and a new agency is picked while
                    // other filters are set. p9 becomes "again".
                    if (firstselected == "p9")
                    {
                        whereclause.Replace(getBetween(whereclause, "ExecutingAgency", " and"), "ExecutingAgency = '" + E9.Items[E9.SelectedIndex] +
                                      "' and");
                        p9 = "again";
                    }

                    else if (getBetween(whereclause, " and ExecutingAgency", "'").Count() != 0)
                    {
                        // Example: "Year = '2020' and ExecutingAgency = 'Board'" is cut to "Year =
                        // '2020'" before the new agency term is appended.
                        whereclause = getBetween(whereclause, "", " and ExecutingAgency");
                        whereclause += p9;
                        p9 = "again";
                    }

                    else
                    {
                        // A first agency term is appended with its leading " and".
                        whereclause += p9;
                    }
                }
                
                if (whereclause.Count() == 0) return;
                // Re-selection rebuilds the sub scheme, head, year and work-type lists under the
                // changed clause, then the status list unfiltered.
                if (p9 == "again")
                {
                    E7.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select SubHead from ViewSchemesModel where " +
                                                                          whereclause +
                                                                          " or Year = ' All' group by SubHead order by SubHead"
                    ).ToList();
                    E7.ItemDisplayBinding = new Binding("SubHead");
                    E8.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select SchemeHead from ViewSchemesModel where " +
                                                                          whereclause +
                                                                          " or Year = ' All'  group by SchemeHead  order by SchemeHead"
                    ).ToList();
                    E8.ItemDisplayBinding = new Binding("SchemeHead");
                    E6.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select Year from ViewSchemesModel where " +
                                                                          whereclause +
                                                                          " or Year = ' All' group by Year  order by Year desc"
                    ).ToList();
                    E6.ItemDisplayBinding = new Binding("Year");
                    E10.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select WorkType from ViewSchemesModel where " +
                                                                           whereclause + " or Year = ' All' group by WorkType order by WorkType"
                    ).ToList();
                    E10.ItemDisplayBinding = new Binding("WorkType");
                    E11.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select Status from ViewSchemesModel where status notnull group by Status order by Status").ToList();
                    E11.ItemDisplayBinding = new Binding("Status");
                    return;

                }

                // Each list below is refilled only when its column name is absent from the clause
                // text.
                if (whereclause.Contains("Year") == false)
                {
                    E6.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select Year from ViewSchemesModel where " +
                                                                          whereclause +
                                                                          " or Year = ' All'  group by Year  order by Year desc"
                    ).ToList();
                    E6.ItemDisplayBinding = new Binding("Year");
                }

                if (whereclause.Contains("SubHead") == false)
                {
                    E7.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select SubHead from ViewSchemesModel where " +
                                                                          whereclause +
                                                                          " or Year = ' All' group by SubHead order by SubHead"
                    ).ToList();
                    E7.ItemDisplayBinding = new Binding("SubHead");
                }

                if (whereclause.Contains("SchemeHead") == false)
                {
                    E8.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select SchemeHead from ViewSchemesModel where " +
                                                                          whereclause +
                                                                          " or Year = ' All'  group by SchemeHead  order by SchemeHead"
                    ).ToList();
                    E8.ItemDisplayBinding = new Binding("SchemeHead");
                }

                if (whereclause.Contains("WorkType") == false)
                {
                    E10.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select WorkType from ViewSchemesModel where " +
                                                                           whereclause +
                                                                           " or Year = ' All' group by WorkType order by WorkType"
                    ).ToList();
                    E10.ItemDisplayBinding = new Binding("WorkType");
                }

                if (whereclause.Contains("Status") == false)
                {
                    E11.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select Status from ViewSchemesModel where status notnull group by Status order by Status").ToList();
                    E11.ItemDisplayBinding = new Binding("Status");
                }
                

            };
            // Runs when a work type is chosen. The same merge and refresh steps apply, with E10,
            // WorkType and p10.
            E10.SelectedIndexChanged += (sender, args) =>
            {
                if (E10.SelectedItem == null) return;

                // This handler follows the same pattern for WorkType, with p10 as its term.
                if (E10.Items[E10.SelectedIndex].ToString() == " All")
                {
                    whereclause = "";
                    E7.SelectedItem = null;
                    E8.SelectedItem = null;
                    E9.SelectedItem = null;
                    E6.SelectedItem = null;
                    E10.SelectedItem = null;
                    // With the clause emptied, the other lists are rebuilt with no where part, so
                    // every stored value returns.
                    E6.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select Year from ViewSchemesModel group by Year order by Year desc").ToList();
                    E6.ItemDisplayBinding = new Binding("Year");
                    E7.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select SubHead from ViewSchemesModel group by SubHead order by SubHead").ToList();
                    E7.ItemDisplayBinding = new Binding("SubHead");
                    E8.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select SchemeHead from ViewSchemesModel group by SchemeHead  order by SchemeHead").ToList();
                    E8.ItemDisplayBinding = new Binding("SchemeHead");
                    E9.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select ExecutingAgency from ViewSchemesModel group by ExecutingAgency  order by ExecutingAgency").ToList();
                    E9.ItemDisplayBinding = new Binding("ExecutingAgency");
                    E11.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select Status from ViewSchemesModel where status notnull group by Status order by Status").ToList();
                    E11.ItemDisplayBinding = new Binding("Status");
                    return;
                }

                // The work type opens the clause only if the other five pickers all have no
                // selection.
                if (E6.SelectedItem == null & E7.SelectedItem == null & E8.SelectedItem == null & E9.SelectedItem == null & E11.SelectedItem == null)
                {
                    // Example: choosing New alone gives the clause "WorkType = 'New'" and records
                    // p10 as opener.
                    p10 = "WorkType = '" + escapeSql(E10.Items[E10.SelectedIndex]) + "'";
                    whereclause = p10;
                    firstselected = "p10";
                }

                else
                {
                    p10 = " and WorkType = '" + escapeSql(E10.Items[E10.SelectedIndex]) + "'";

                    // Taken when the work type opened the clause and is picked again while other
                    // filters are set. p10 becomes "again".
                    if (firstselected == "p10")
                    {
                        whereclause.Replace(getBetween(whereclause, "WorkType", " and"), "WorkType = '" + E10.Items[E10.SelectedIndex] +
                                      "' and");
                        p10 = "again";
                    }

                    else if (getBetween(whereclause, " and WorkType", "'").Count() != 0)
                    {
                        // Everything before " and WorkType" is kept, and the new work-type term is
                        // appended after it.
                        whereclause = getBetween(whereclause, "", " and WorkType");
                        whereclause += p10;
                        p10 = "again";
                    }

                    else
                    {
                        // A first work-type term is appended to the existing clause.
                        whereclause += p10;
                    }
                }
                
                if (whereclause.Count() == 0) return;
                // Re-selection rebuilds the sub scheme, head, agency and year lists under the new
                // clause. The status list follows unfiltered.
                if (p10 == "again")
                {
                    E7.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select SubHead from ViewSchemesModel where " +
                                                                          whereclause +
                                                                          " or Year = ' All' group by SubHead order by SubHead"
                    ).ToList();
                    E7.ItemDisplayBinding = new Binding("SubHead");
                    E8.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select SchemeHead from ViewSchemesModel where " +
                                                                          whereclause +
                                                                          " or Year = ' All'  group by SchemeHead  order by SchemeHead"
                    ).ToList();
                    E8.ItemDisplayBinding = new Binding("SchemeHead");
                    E9.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select ExecutingAgency from ViewSchemesModel where " +
                                                                          whereclause +
                                                                          " or Year = ' All'  group by ExecutingAgency  order by ExecutingAgency"
                    ).ToList();
                    E9.ItemDisplayBinding = new Binding("ExecutingAgency");
                    E6.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select Year from ViewSchemesModel where " +
                                                                          whereclause +
                                                                          " or Year = ' All' group by Year  order by Year desc"
                    ).ToList();
                    E6.ItemDisplayBinding = new Binding("Year");

                    E11.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select Status from ViewSchemesModel where status notnull group by Status order by Status").ToList();
                    E11.ItemDisplayBinding = new Binding("Status");
                    return;

                }

                // From here each list is rebuilt only when its column does not yet appear in the
                // clause.
                if (whereclause.Contains("Year") == false)
                {
                    E6.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select Year from ViewSchemesModel where " +
                                                                          whereclause +
                                                                          " or Year = ' All'  group by Year  order by Year desc"
                    ).ToList();
                    E6.ItemDisplayBinding = new Binding("Year");
                }

                if (whereclause.Contains("SubHead") == false)
                {
                    E7.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select SubHead from ViewSchemesModel where " +
                                                                          whereclause +
                                                                          " or Year = ' All' group by SubHead order by SubHead"
                    ).ToList();
                    E7.ItemDisplayBinding = new Binding("SubHead");
                }

                if (whereclause.Contains("SchemeHead") == false)
                {
                    E8.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select SchemeHead from ViewSchemesModel where " +
                                                                          whereclause +
                                                                          " or Year = ' All' group by SchemeHead  order by SchemeHead"
                    ).ToList();
                    E8.ItemDisplayBinding = new Binding("SchemeHead");
                }

                if (whereclause.Contains("ExecutingAgency") == false)
                {
                    E9.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select ExecutingAgency from ViewSchemesModel where " +
                                                                          whereclause +
                                                                          " or Year = ' All' group by ExecutingAgency  order by ExecutingAgency"
                    ).ToList();
                    E9.ItemDisplayBinding = new Binding("ExecutingAgency");
                }

                if (whereclause.Contains("Status") == false)
                {
                    E11.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select Status from ViewSchemesModel where status notnull group by Status order by Status").ToList();
                    E11.ItemDisplayBinding = new Binding("Status");
                }
                
            };
            // Runs when a status is chosen. The merge steps match the other handlers with E11,
            // Status and p11, but this handler never assigns E11's own list.
            E11.SelectedIndexChanged += (sender, args) =>
            {
                if (E11.SelectedItem == null) return;

                // This handler follows the same pattern for Status, with p11 as its term. Choosing
                // "All" here refills the other five lists but not the status list.
                if (E11.Items[E11.SelectedIndex].ToString() == " All")
                {
                    whereclause = "";
                    E7.SelectedItem = null;
                    E8.SelectedItem = null;
                    E9.SelectedItem = null;
                    E6.SelectedItem = null;
                    E10.SelectedItem = null;
                    // This reset clears all six filter pickers, status included, before rebuilding
                    // the other five lists.
                    E11.SelectedItem = null;
                    E6.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select Year from ViewSchemesModel group by Year order by Year desc").ToList();
                    E6.ItemDisplayBinding = new Binding("Year");
                    E7.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select SubHead from ViewSchemesModel group by SubHead order by SubHead").ToList();
                    E7.ItemDisplayBinding = new Binding("SubHead");
                    E8.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select SchemeHead from ViewSchemesModel group by SchemeHead order by SchemeHead").ToList();
                    E8.ItemDisplayBinding = new Binding("SchemeHead");
                    E9.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select ExecutingAgency from ViewSchemesModel group by ExecutingAgency  order by ExecutingAgency").ToList();
                    E9.ItemDisplayBinding = new Binding("ExecutingAgency");
                    E10.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select WorkType from ViewSchemesModel group by WorkType order by WorkType").ToList();
                    E10.ItemDisplayBinding = new Binding("WorkType");
                    return;
                }

                // Status opens the clause only when the year, sub scheme, head, agency and
                // work-type pickers are all empty.
                if (E6.SelectedItem == null & E7.SelectedItem == null & E8.SelectedItem == null & E9.SelectedItem == null & E10.SelectedItem == null)
                {
                    // Example: choosing Completed alone gives the clause "Status = 'Completed'"
                    // and records p11 as opener.
                    p11 = "Status = '" + escapeSql(E11.Items[E11.SelectedIndex]) + "'";
                    whereclause = p11;
                    firstselected = "p11";
                }

                else
                {
                    p11 = " and Status = '" + escapeSql(E11.Items[E11.SelectedIndex]) + "'";

                    // Taken when Status opened the clause and a status is picked again while other
                    // filters are set. p11 becomes "again".
                    if (firstselected == "p11")
                    {
                        whereclause.Replace(getBetween(whereclause, "Status", " and"), "Status = '" + E11.Items[E11.SelectedIndex] +
                                      "' and");
                        p11 = "again";
                    }

                    else if (getBetween(whereclause, " and Status", "'").Count() != 0)
                    {
                        // The clause is cut back to the text before " and Status", and the new
                        // status term is appended.
                        whereclause = getBetween(whereclause, "", " and Status");
                        whereclause += p11;
                        p11 = "again";
                    }

                    else
                    {
                        // A first status term is appended after the existing terms.
                        whereclause += p11;
                    }
                }
                
                if (whereclause.Count() == 0) return;
                // On re-selection the sub scheme, head, agency and year lists are rebuilt under
                // the changed clause.
                if (p11 == "again")
                {
                    E7.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select SubHead from ViewSchemesModel where " +
                                                                          whereclause +
                                                                          " or Year = ' All' group by SubHead order by SubHead"
                    ).ToList();
                    E7.ItemDisplayBinding = new Binding("SubHead");
                    E8.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select SchemeHead from ViewSchemesModel where " +
                                                                          whereclause +
                                                                          " or Year = ' All'  group by SchemeHead  order by SchemeHead"
                    ).ToList();
                    E8.ItemDisplayBinding = new Binding("SchemeHead");
                    E9.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select ExecutingAgency from ViewSchemesModel where " +
                                                                          whereclause +
                                                                          " or Year = ' All'  group by ExecutingAgency  order by ExecutingAgency"
                    ).ToList();
                    E9.ItemDisplayBinding = new Binding("ExecutingAgency");
                    E6.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select Year from ViewSchemesModel where " +
                                                                          whereclause +
                                                                          " or Year = ' All' group by Year  order by Year desc"
                    ).ToList();
                    E6.ItemDisplayBinding = new Binding("Year");

                    // On re-selection the work-type list is refilled unfiltered, unlike the other
                    // lists here.
                    E10.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select WorkType from ViewSchemesModel group by WorkType order by WorkType").ToList();
                    E10.ItemDisplayBinding = new Binding("WorkType");
                    return;

                }

                // Outside re-selection, each other list is refilled only when its column is not
                // yet named in the clause.
                if (whereclause.Contains("Year") == false)
                {
                    E6.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select Year from ViewSchemesModel where " +
                                                                          whereclause +
                                                                          " or Year = ' All'  group by Year  order by Year desc"
                    ).ToList();
                    E6.ItemDisplayBinding = new Binding("Year");
                }

                if (whereclause.Contains("SubHead") == false)
                {
                    E7.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select SubHead from ViewSchemesModel where " +
                                                                          whereclause +
                                                                          " or Year = ' All' group by SubHead order by SubHead"
                    ).ToList();
                    E7.ItemDisplayBinding = new Binding("SubHead");
                }

                if (whereclause.Contains("SchemeHead") == false)
                {
                    E8.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select SchemeHead from ViewSchemesModel where " +
                                                                          whereclause +
                                                                          " or Year = ' All' group by SchemeHead  order by SchemeHead"
                    ).ToList();
                    E8.ItemDisplayBinding = new Binding("SchemeHead");
                }

                if (whereclause.Contains("ExecutingAgency") == false)
                {
                    E9.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select ExecutingAgency from ViewSchemesModel where " +
                                                                          whereclause +
                                                                          " or Year = ' All' group by ExecutingAgency  order by ExecutingAgency"
                    ).ToList();
                    E9.ItemDisplayBinding = new Binding("ExecutingAgency");
                }

                // Outside re-selection, the work-type list is narrowed under the clause when no
                // WorkType term is present.
                if (whereclause.Contains("WorkType") == false)
                {
                    E10.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select WorkType from ViewSchemesModel where " +
                                                                           whereclause +
                                                                           " or Year = ' All' group by WorkType order by WorkType"
                    ).ToList();
                    E10.ItemDisplayBinding = new Binding("WorkType");
                }
                
            };
            
        }
       

        /// <summary>
        /// Handler for viewing the results. It requires a ward or panchayat, builds a condition
        /// from the six filter pickers' indices, and pushes ViewSchemesPage with the query and
        /// three heading lines for district, block and ward.
        /// </summary>
        private async void View_Scheme(object sender, EventArgs e)
        {
            // The area code that drives the download is only known once a ward or panchayat is
            // picked, so viewing is refused until then.
            if (E4.SelectedItem == null)
            {
                // The message uses the current level-four label, so it asks for a Ward or a
                // Panchayat depending on the urban or rural choice.
                await DisplayAlert("JanSamiksha", "Please Choose " + L4.Text, "OK");
                return;
            }

            // The clause is rebuilt here from the pickers' current selections and does not use the
            // whereclause field the filter handlers maintain. The first set filter starts the
            // string and each later one is prefixed with " and".
            string whereclausestr = "";
            // A SelectedIndex of -1 means nothing is picked. Single & evaluates every comparison
            // but gives the same result as &&.
            if (E6.SelectedIndex.ToString() == "-1" &
                E7.SelectedIndex.ToString() == "-1" &
                E8.SelectedIndex.ToString() == "-1" &
                E9.SelectedIndex.ToString() == "-1" &
                E10.SelectedIndex.ToString() == "-1" &
                E11.SelectedIndex.ToString() == "-1")
            {
                // The "SchemeName notnull" condition keeps the "All" row out of the result list,
                // because that row never sets SchemeName.
                await Navigation.PushAsync(new ViewSchemesPage("Select * from ViewSchemesModel where SchemeName notnull", "District : " + E1.Items[E1.SelectedIndex], L3.Text + " : " + E3.Items[E3.SelectedIndex], L4.Text + " : " + E4.Items[E4.SelectedIndex]));
            }
            else
            {
                // Year is checked first, so when it is set its term always leads. Each later
                // filter checks whether the string is still empty to decide whether it needs the "
                // and" prefix.
                if (E6.SelectedIndex.ToString() != "-1")
                    whereclausestr = "Year = '" + escapeSql(E6.Items[E6.SelectedIndex]) + "'";
                else
                    whereclausestr = "";

                // Example: year 2020 and sub scheme Roads give "Year = '2020' and Subhead =
                // 'Roads'", and the pushed query becomes "Select * from ViewSchemesModel where
                // Year = '2020' and Subhead = 'Roads' and SchemeName notnull".
                if (E7.SelectedIndex.ToString() != "-1")
                {
                    if (whereclausestr == "")
                        whereclausestr = "Subhead = '" + escapeSql(E7.Items[E7.SelectedIndex]) + "'";
                    else
                        whereclausestr += " and Subhead = '" + escapeSql(E7.Items[E7.SelectedIndex]) + "'";
                }

                // Scheme head is added third, after any year and sub scheme terms.
                if (E8.SelectedIndex.ToString() != "-1")
                {
                    if (whereclausestr == "")
                        whereclausestr = "SchemeHead = '" + escapeSql(E8.Items[E8.SelectedIndex]) + "'";
                    else
                        whereclausestr += " and SchemeHead = '" + escapeSql(E8.Items[E8.SelectedIndex]) + "'";
                }

                if (E9.SelectedIndex.ToString() != "-1")
                {
                    if (whereclausestr == "")
                        whereclausestr = "ExecutingAgency = '" + escapeSql(E9.Items[E9.SelectedIndex]) + "'";
                    else
                        whereclausestr += " and ExecutingAgency = '" + escapeSql(E9.Items[E9.SelectedIndex]) + "'";
                }

                // With only a work type set, its term starts the string, because every earlier
                // check left it empty.
                if (E10.SelectedIndex.ToString() != "-1")
                {
                    if (whereclausestr == "")
                        whereclausestr = "WorkType = '" + escapeSql(E10.Items[E10.SelectedIndex]) + "'";
                    else
                        whereclausestr += " and WorkType = '" + escapeSql(E10.Items[E10.SelectedIndex]) + "'";
                }

                // Status is added last, so with all six filters set the condition has six terms
                // joined by five " and" connectors.
                if (E11.SelectedIndex.ToString() != "-1")
                {
                    if (whereclausestr == "")
                        whereclausestr = "Status = '" + escapeSql(E11.Items[E11.SelectedIndex]) + "'";
                    else
                        whereclausestr += " and Status = '" + escapeSql(E11.Items[E11.SelectedIndex]) + "'";
                }

                // The trailing "and SchemeName notnull" applies to the combined conditions, so the
                // "All" row is excluded whichever filters are set.
                await Navigation.PushAsync(new ViewSchemesPage("Select * from ViewSchemesModel where "+ whereclausestr + " and SchemeName notnull", "District : " + E1.Items[E1.SelectedIndex], L3.Text + " : " + E3.Items[E3.SelectedIndex], L4.Text + " : " + E4.Items[E4.SelectedIndex]));
            }
        }

        /// <summary>
        /// Returns the text between the first strStart and the next strEnd after it, or "" when
        /// either marker is absent anywhere in strSource. With strStart = "" the match starts at
        /// index 0, so getBetween("Year = '2020' and SubHead = 'X'", "", " and SubHead") returns
        /// "Year = '2020'". strEnd must also occur after strStart. If it appears only before it,
        /// End is -1 and Substring throws.
        /// </summary>
        public static string getBetween(string strSource, string strStart, string strEnd)
        {
            // String.Contains returns true for an empty string, so an empty strStart always passes
            // this test and the search starts at index 0.
            if (strSource.Contains(strStart) && strSource.Contains(strEnd))
            {
                int Start, End;
                // The start offset skips past strStart itself, so the returned text never includes
                // the opening marker.
                Start = strSource.IndexOf(strStart, 0, StringComparison.Ordinal) + strStart.Length;
                End = strSource.IndexOf(strEnd, Start, StringComparison.Ordinal);
                // Example: strSource "SubHead = 'X' and Year = '2020'", strStart " and Year",
                // strEnd "'". Start lands just after " and Year" and End at the next quote, so the
                // result is " = ", which the filter handlers take as proof that an appended Year
                // term exists.
                return strSource.Substring(Start, End - Start);
            }
            // An empty result means "not found" to the callers, which compare its Count with zero.
            return "";
        }

        private static string escapeSql(object value)
        {
            // Doubles each single quote so a picked value can sit inside a quoted SQL literal. For
            // example, O'Neil becomes O''Neil. Convert.ToString turns a null into an empty string,
            // so a null value gives ''.
            return Convert.ToString(value).Replace("'", "''");
        }

        /// <summary>
        /// Downloads the chosen area's works into the local store, then fills the six filter
        /// pickers. The ward handler does not await it, so this method reports its own failures
        /// through alerts.
        /// </summary>
        private async void GetSchemes()
        {
            
            // The local work store is cleared before every download so works from a previously
            // chosen area never mix into this area's list or filters.
            viewSchemesDatabase = new ViewSchemesDatabase();
            viewSchemesDatabase.DeleteViewScheme();
            // Without a connection the store stays empty after the delete above, and the filter
            // panel and button are not revealed.
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                // The activity indicator shows while the request runs and is hidden again only
                // near the end of the method, after the download attempt.
                activity.IsVisible = true;
                try
                {
                    // The HttpClient is disposed when the using block ends, after both request
                    // attempts and the parse.
                    using (var reademp = new HttpClient())
                    {
                        viewSchemesDatabase = new ViewSchemesDatabase();

                        // A failed request is retried once with the same client. Only a second
                        // failure is shown to the user, and it ends the method with the spinner
                        // still visible.
                        try
                        {
                            // The body is read whatever the status code, so a response that is not
                            // a JSON array fails at JArray.Parse and lands in the outer catch.
                            var response = await reademp.GetAsync(GeneratedURL);
                            Jsonitem = await response.Content.ReadAsStringAsync();
                        }
                        catch
                        {
                            try
                            {
                                var response = await reademp.GetAsync(GeneratedURL);
                                Jsonitem = await response.Content.ReadAsStringAsync();
                            }
                            catch (Exception Ex)
                            {
                                await DisplayAlert("JanSamiksha", Ex.Message, "OK");
                                return;
                            }
                        }

                        // The response is expected to be a JSON array of work objects. Each listed
                        // field must be present, or indexing it yields null and ToString throws
                        // into the outer catch.
                        JArray jArray = JArray.Parse(Jsonitem);
                        // One model instance is refilled for every array element and passed to
                        // AddViewSchemesData each time; every listed field is overwritten on each
                        // pass.
                        var A = new ViewSchemesModel();
                        foreach (var jToken in jArray)
                        {
                            // Values arrive HTML-encoded, so they are decoded before storing. For
                            // example, &amp; becomes &.
                            A.AmountSanctioned = WebUtility.HtmlDecode(jToken["AmountSanctioned"].ToString());
                            A.Area = WebUtility.HtmlDecode(jToken["Area"].ToString());
                            A.AreaCode = WebUtility.HtmlDecode(jToken["AreaCode"].ToString());
                            A.BlockUrbanAreaName = WebUtility.HtmlDecode(jToken["BlockUrbanAreaName"].ToString());
                            A.Constituency = WebUtility.HtmlDecode(jToken["Constituency"].ToString());
                            A.District = WebUtility.HtmlDecode(jToken["District"].ToString());
                            A.ExecutingAgency = WebUtility.HtmlDecode(jToken["ExecutingAgency"].ToString());
                            A.PanchayatUrbanWard = WebUtility.HtmlDecode(jToken["PanchayatUrbanWard"].ToString());
                            A.SanctionDate = WebUtility.HtmlDecode(jToken["SanctionDate"].ToString());
                            A.SchemeHead = WebUtility.HtmlDecode(jToken["SchemeHead"].ToString());
                            A.SchemeID = WebUtility.HtmlDecode(jToken["SchemeID"].ToString());
                            A.SchemeName = WebUtility.HtmlDecode(jToken["SchemeName"].ToString());
                            A.Status = WebUtility.HtmlDecode(jToken["Status"].ToString());
                            A.SubHead = WebUtility.HtmlDecode(jToken["SubHead"].ToString());
                            A.Village = WebUtility.HtmlDecode(jToken["Village"].ToString());
                            A.WebMethodStatus = WebUtility.HtmlDecode(jToken["WebMethodStatus"].ToString());
                            A.WorkType = WebUtility.HtmlDecode(jToken["WorkType"].ToString());
                            A.Year = WebUtility.HtmlDecode(jToken["Year"].ToString());

                            // Each element is stored as soon as it is read. A failure partway
                            // through leaves the earlier rows in the store until the next download
                            // deletes them.
                            viewSchemesDatabase.AddViewSchemesData(A);
                        }
                        // This counts the rows after the inserts to tell the user the area has no
                        // works, instead of relying on the array length.
                        if (viewSchemesDatabase.GetSchemesTOLIST("select * from ViewSchemesModel").ToList().Count < 1)
                        {
                            // After this alert the method continues and reveals the filter panel,
                            // and the empty-store check further down then shows a second alert.
                            await DisplayAlert("JanSamiksha", "No Schemes Found For the Selected Area. Pleas Try Again ",
                                "OK");
                        }
                        else
                        {
                            // The "All" row is added only when at least one real work was stored,
                            // so an empty area never gets an all-filter row on its own.
                            var ewf = new ViewSchemesModel();
                            // This extra row is the "All" choice in every filter picker. The
                            // leading space sorts it ahead of letters and digits in ascending
                            // lists. The filter handlers compare against exactly " All", so the
                            // space must stay.
                            ewf.Year = " All";
                            ewf.SubHead = " All";
                            ewf.SchemeHead = " All";
                            ewf.ExecutingAgency = " All";
                            ewf.WorkType = " All";
                            ewf.Status = " All";

                            // The " All" row is inserted after all real works, and it is the only
                            // stored row whose SchemeName is left unset.
                            viewSchemesDatabase.AddViewSchemesData(ewf);
                        }
                        
                    }
                }
                catch (Exception Ex)
                {
                    // Parse errors, missing fields and store errors end up here. After the alert,
                    // the code below still runs.
                    await DisplayAlert("JanSamiksha:", Ex.Message, "OK");
                
                }
            }
            else
            {
                // Offline attempts stop here, before the controls below are made visible and
                // before any picker is filled.
                await DisplayAlert("JanSamiksha:", "It seems that you are offline. Please check your internet connection.", "OK");
                
                return;
            }

            // These lines also run after a failed download caught above. The filters then show
            // whatever the cleared store holds.
            activity.IsVisible = false;
            // These controls are made visible together after every online attempt, whether works
            // were stored or not.
            advancedfilter.IsVisible = true;
            gridframe.IsVisible = true;
            schemebtn.IsVisible = true;

            // Any Year group counts here, so the "All" row alone is enough to pass when downloads
            // succeeded. The check stops an empty store from filling the pickers with nothing.
            if (viewSchemesDatabase.GetSchemesTOLIST("select Year from ViewSchemesModel group by Year order by Year desc").ToList().Count < 1)
            {
                // This return skips refilling the six pickers, so their lists stay as they were
                // before the download.
                await DisplayAlert("JanSamiksha", "Sorry No Schemes Available for the Selected Area", "OK");
                return;
            }
            
            // Newest years come first because of the descending order. The other lists are
            // alphabetical, so their " All" row is first.
            E6.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select Year from ViewSchemesModel group by Year order by Year desc").ToList();
            E6.ItemDisplayBinding = new Binding("Year");
            // Each list is grouped, so every value appears once, and the " All" row adds one entry
            // to each list.
            E7.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select SubHead from ViewSchemesModel group by SubHead order by SubHead").ToList();
            E7.ItemDisplayBinding = new Binding("SubHead");
            E8.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select SchemeHead from ViewSchemesModel group by SchemeHead  order by SchemeHead").ToList();
            E8.ItemDisplayBinding = new Binding("SchemeHead");
            E9.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select ExecutingAgency from ViewSchemesModel group by ExecutingAgency  order by ExecutingAgency").ToList();
            E9.ItemDisplayBinding = new Binding("ExecutingAgency");
            E10.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select WorkType from ViewSchemesModel group by WorkType order by WorkType").ToList();
            E10.ItemDisplayBinding = new Binding("WorkType");
            // Rows with a null Status are left out of the status list, while the "All" row is kept
            // because its Status is set.
            E11.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST("select Status from ViewSchemesModel where status notnull group by Status order by Status").ToList();
            E11.ItemDisplayBinding = new Binding("Status");

        }
    }
}
