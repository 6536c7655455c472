/// <summary>
/// Field numbers are fixed in the static constructor, YEAR=1 through MILLISECOND=7. Only the time
/// in milliseconds is stored, and the copy constructor copies nothing.
/// </summary>
internal class Calendar
{
    public static int YEAR;
    public static int MONTH;
    public static int DATE;
    public static int HOUR_OF_DAY;
    public static int MINUTE;
    public static int SECOND;
    public static int MILLISECOND;
    /// <summary>
    /// 時間を保持する変数
    /// </summary>
    public long m_i64MS;
    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="obj">カレンダーのオブジェクト</param>
    public Calendar(Calendar obj)
    {
    }
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public Calendar()
    {
    }
    /// <summary>
    /// Calendar j2meにはないメソッドで、カレンダー情報を取得して、クラスとして返す
    /// </summary>
    /// <returns>カレンダー情報のクラス</returns>
    public static Calendar getInstance()
    {
        Calendar cl = new Calendar();
        return cl;
    }
    /// <summary>
    /// 時間を設定する
    /// </summary>
    /// <param name="millis">設定する時間</param>
    public void setTimeInMillis(long millis)
    {
        this.m_i64MS = millis;
    }
    /// <summary>
    /// 指定フィールドの値 (UTC, 1970年1月1日0時 = 0ms)。MONTHは0始まり
    /// </summary>
    /// <param name="field">YEAR(1)〜MILLISECOND(7)</param>
    public int get(int field)
    {
        System.DateTime t = new System.DateTime(1970, 1, 1).AddTicks(this.m_i64MS * 10000);
        // Indexed by the field numbers of the static constructor.
        int[] v = { 0, t.Year, t.Month - 1, t.Day, t.Hour, t.Minute, t.Second, t.Millisecond };
        return v[field];
    }
    static Calendar()
    {
        Calendar.MILLISECOND = 7;
        Calendar.SECOND = 6;
        Calendar.MINUTE = 5;
        Calendar.HOUR_OF_DAY = 4;
        Calendar.DATE = 3;
        Calendar.MONTH = 2;
        Calendar.YEAR = 1;
    }
}
