/// <summary>
/// Keeps crossing records in a spatial index by mesh position. The field is cut into square blocks
/// of s_bs meshes, and obj holds one growable array per block. init must run after Sub.init,
/// because it copies the block and field sizes from Sub and allocates the outer array. set locates
/// a record through getObjIndex and searchIndex, then updates one of its two direction slots or
/// adds a record in a free or newly grown slot; get reads a slot back, and rnd draws a stored
/// record with Sub.RND_get.
/// </summary>
class RoadCross : JObject
{
    //bkからのアドレス管理。bkの大きさと、xy軸と分割線の数を保存する
    public static int s_bs;//bkあたりのmesh数
    public static int s_by;
    public static int s_bx;
    public static RoadCross[][] obj;

    public short m_my, m_mx; //このptの場所（my，mx)
    public short[] m_ci;//方向ごとに設定した道Subの番号

    //コンストラクタ
    public RoadCross(int my, int mx, int d, int ci)
    {
        m_my = (short)my;
        m_mx = (short)mx;
        // Two slots, indexed by d. A slot never set stays 0, not -1, so get returns 0 for it.
        m_ci = new short[2];
        set(d, ci);
    }
    //追加
    public static int add(int my, int mx, int d, int ci)
    {
        // add does not look for an existing record at the same mesh, so only the static set keeps
        // one record per mesh.
        int i = getNewIndex(my, mx);
        obj[getObjIndex(my, mx)][i] = new RoadCross(my, mx, d, ci);
        int ret = i;
        return ret;
    }
    //メッシュ番号から参照する道路サブの番号
    public static int get(int my, int mx, int d)
    {
        int ret;
        int o = getObjIndex(my, mx);
        int i = searchIndex(my, mx);
        if (isValid(o, i) != 0)
        {
            ret = obj[o][i].m_ci[d];
        }
        else
        {
            ret = -1;
        }
        return ret;
    }
    //新しいインデックスを取得
    public static int getNewIndex(int my, int mx)
    {
        int ret;
        int o = getObjIndex(my, mx);
        int i;
        for (i = size(o) - 1; i >= 0; i--)
        {
            if (obj[o][i] == null)
            {
                return i;
            }
        }
        // With no free slot, the block grows by 16. resize returns the old length, which is the
        // index of the first new empty slot: a full block of 16 grows to 32 and slot 16 is
        // returned, while a block with no array yet gets 16 slots and index 0.
        ret = resize(o, size(o) + 16);
        return ret;
    }
    //このメッシュ番号のオブジェクト番号を返す
    public static int getObjIndex(int my, int mx)
    {
        int ret;
        // Example with s_bs 10 and s_bx 5: mesh (23, 47) lies in block row 2, column 4, so the
        // index is 2 * 5 + 4 = 14.
        ret = my / s_bs * s_bx + mx / s_bs;
        return ret;
    }
    //有効なデータ
    public static byte isValid(int o, int i)
    {
        byte ret;
        if (i >= 0 && i < size(o))
        {
            ret = 1;
        }
        else
        {
            ret = 0;
        }
        return ret;
    }
    //配列の初期化
    public static void init()
    {
        s_bs = Sub.m_iBM;
        s_by = Sub.m_iMY / s_bs;
        s_bx = Sub.m_iMX / s_bs;
        obj = new RoadCross[sizeObj()][];
    }
    //配列のサイズ変更
    public static int resize(int o, int n)
    {
        int ret;
        RoadCross[] o2 = null;
        ret = 0;
        o2 = new RoadCross[n];
        if (n > 0 && obj[o] != null)
        {
            int rs;
            if (n < obj[o].Length)
            {
                rs = n;
            }
            else
            {
                rs = obj[o].Length;
            }
            ret = rs;
            JSystem.arraycopy((JObject[])obj[o], 0, (JObject[])o2, 0, ret);
        }
        obj[o] = o2;
        int v = ret;
        return v;
    }
    //ランダムのメッシュ交差点
    public static RoadCross rnd()
    {
        RoadCross ret = null;
        int i, so;
        // Repeats until it draws a block whose array is allocated, so at least one record must
        // already exist. It then redraws slots until one is non-null.
        do
        {
            i = Sub.RND_get(sizeObj());
            so = size(i);
        } while (so == 0);
        do
        {
            ret = obj[i][Sub.RND_get(so)];
        } while (ret == null);
        RoadCross rc = ret;
        return rc;
    }

    //カレントメッシュ番号のインデックスを検索する
    public static int searchIndex(int my, int mx)
    {
        int ret;
        int o = getObjIndex(my, mx);
        int i;
        for (i = size(o) - 1; i >= 0; i--)
        {
            if (obj[o][i] != null && obj[o][i].m_my == my && obj[o][i].m_mx == mx)
            {
                return i;
            }
        }
        ret = -1;
        return ret;
    }
    //道路の追加、更新

    public static void set(int my, int mx, int d, int ci)
    {
        int i = searchIndex(my, mx);
        if (i >= 0)
        {
            obj[getObjIndex(my, mx)][i].set(d, ci);
            return;
        }
        add(my, mx, d, ci);
    }
    //道路サブ
    public void set(int d, int ci)
    {
        m_ci[d] = (short)ci;
    }
    //配列のサイズ取得
    public static int size(int o)
    {
        int ret;
        if (obj[o] == null)
        {
            ret = 0;
        }
        else
        {
            ret = obj[o].Length;
        }
        return ret;
    }
    //配列のサイズ取得
    public static int sizeObj()
    {
        int ret;
        ret = s_by * s_bx;
        return ret;
    }
}
