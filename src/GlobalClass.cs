/// <summary>
/// Holds process-wide state in static properties: a growing list of string values, a print title,
/// page and heading flags, and several integer counters. Nothing here resets them, so values
/// persist for the life of the process, and callers elsewhere decide what the counters mean.
/// </summary>
class Globalclass
{
    /// <summary>
    /// Fixed capacity: the 201st GlobalVar set throws IndexOutOfRangeException, because m_count is
    /// never decremented or reset here.
    /// </summary>
    static string[] m_values = new string[200];
    /// <summary>
    /// Number of GlobalVar sets so far, which is also the index of the next free slot in m_values.
    /// </summary>
    static int m_count = 0 ;
    static string m_printTitle = "";
    static string m_vari2 = "";

    static bool m_lastPage = false;
    /// <summary>
    /// The heading flag starts true, unlike the last-page flag.
    /// </summary>
    static bool m_PrtHead = true;
    
    /// <summary>
    /// Each set stores at the current slot then advances m_count; a get reads the value written
    /// last (null before any set).
    /// </summary>
    static public string GlobalVar
    {
        get
        {
            return m_count == 0 ? null : m_values[m_count - 1];
        }
        set 
        {
            m_values[m_count] = value;
            m_count++;
        }
    }
    static public string PrintTitle
    {
        get
        {
            return m_printTitle;
        }
        set
        {
            m_printTitle = value;
        }
    }
    static public bool lastpage
    {
        get
        {
            return m_lastPage;
        }
        set
        {
            m_lastPage = value;
        }
    }
    static int m_incTID = 0;
    static int m_totalSameTID = 0;
    static int m_differTID = 0;
    static int m_Gcount=0;
    static public int incTID 
    {
        get
        {
            return m_incTID;
        }
        set 
        {
            m_incTID = value;
        }
    }
    static public int totalSameTID
    {
        get
        {
            return m_totalSameTID;
        }
        set
        {
            m_totalSameTID = value;
        }
    }
    static public int differTID
    {
        get
        {
            return m_differTID;
        }
        set
        {
            m_differTID = value;
        }
    }
    static public int Gcount
    {
        get 
        {
            return m_Gcount;
        }
        set 
        {
            m_Gcount=value;
        }
    }
    static public bool PrtHeading
    {
        get
        {
            return m_PrtHead;
        }
        set
        {
            m_PrtHead = value;
        }
    }
}
