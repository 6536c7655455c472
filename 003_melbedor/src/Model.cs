/*
 * Builds a 3D model from a flat polygon list in which each record is a vertex count (3 or 4)
 * followed by x, y, z for each vertex, with one lig entry per record. Records are sorted into four
 * primitives by vertex count and by whether lig is negative while nor is nonzero; that second
 * group is built with flag 0x200 and gets computed normals. Both constructors call addPrimitive,
 * which counts records with countPrimitive and allocates with createPrimitive. They then fill
 * texture coordinates or per-polygon colors and add each nonempty primitive to m_gr, in the order
 * m_prTN, m_prQN, m_prTP, m_prQP.
 */
using System.Runtime;

internal class Model
{
    //~ Instance fields .......................................................

    /// <summary>
    /// Group型（モデリング、モーフィング、更新前）
    /// </summary>
    public Group m_gr;

    /// <summary>
    /// PrimitiveEx型（モデリング、表面TESTURE）
    /// </summary>	
    public PrimitiveEx m_prTN;

    /// <summary>
    /// PrimitiveEx型（モデリング、裏面TESTURE）
    /// </summary>	
    public PrimitiveEx m_prQN;

    /// <summary>
    /// PrimitiveEx型（モデリング、表面POLYGON）
    /// </summary>	
    public PrimitiveEx m_prTP;

    /// <summary>
    /// PrimitiveEx型（モデリング、裏面POLYGON）
    /// </summary>	
    public PrimitiveEx m_prQP;

    /// <summary>
    /// 色配列（モデリング）
    /// </summary>	
    public int[] m_clr;

    public Model(int[] pol, int[] lig, byte nor, int[] coo, TUTexture tex)
    {
        int[] iArray;

        iArray = null;
        // Texture variant: every nonempty primitive, the 0x200 ones included, gets coordinates
        // from coo and the same texture tex; counts 0 to 3 match m_prTN, m_prQN, m_prTP, m_prQP.
        iArray = this.addPrimitive(pol, lig, nor, (0x2000 | 0x1000 | 0x10));
        this.m_gr = new Group();
        if (iArray[0] != 0)// 表面TESTURE
        {
            Model.setTextureCoord(this.m_prTN, pol, lig, nor, coo, 3, 0);
            this.m_prTN.setTexture(tex);
            this.m_gr.addElement(this.m_prTN);
        }
        if (iArray[1] != 0)// 裏面TESTURE
        {
            Model.setTextureCoord(this.m_prQN, pol, lig, nor, coo, 4, 0);
            this.m_prQN.setTexture(tex);
            this.m_gr.addElement(this.m_prQN);
        }
        if (iArray[2] != 0)// 表面POLYGON
        {
            Model.setTextureCoord(this.m_prTP, pol, lig, nor, coo, 3, 1);
            this.m_prTP.setTexture(tex);
            this.m_gr.addElement(this.m_prTP);
        }
        if (iArray[3] != 0)// 裏面POLYGON
        {
            Model.setTextureCoord(this.m_prQP, pol, lig, nor, coo, 4, 1);
            this.m_prQP.setTexture(tex);
            this.m_gr.addElement(this.m_prQP);
        }
    }

    public Model(int[] pol, int[] lig, byte nor, int[] col)
    {
        int[] iArray;

        iArray = null;
        // Color variant: each nonempty primitive gets one color per polygon from col, which is
        // indexed by record position in pol.
        iArray = this.addPrimitive(pol, lig, nor, 2048);
        this.m_gr = new Group();
        if (iArray[0] != 0)
        {
            Model.setColor((Primitive)this.m_prTN, pol, lig, nor, col, 3, 0);
            this.m_gr.addElement(this.m_prTN);
        }
        if (iArray[1] != 0)
        {
            Model.setColor((Primitive)this.m_prQN, pol, lig, nor, col, 4, 0);
            this.m_gr.addElement(this.m_prQN);
        }
        if (iArray[2] != 0)
        {
            Model.setColor((Primitive)this.m_prTP, pol, lig, nor, col, 3, 1);
            this.m_gr.addElement(this.m_prTP);
        }
        if (iArray[3] != 0)
        {
            Model.setColor((Primitive)this.m_prQP, pol, lig, nor, col, 4, 1);
            this.m_gr.addElement(this.m_prQP);
        }
    }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public Model()
    {
    }

    //~ Methods ...............................................................

    /// <summary>
    /// プリミティブに格納
    /// </summary>
    /// <param name="pol">ポリゴン</param>
    /// <param name="lig">ポリゴンのライティング</param>
    /// <param name="nor">法線平均化フラグ</param>
    /// <param name="param"></param>
    /// <returns></returns>
    public int[] addPrimitive(int[] pol, int[] lig, byte nor, int param)
    {
        int[] ia;

        ia = null;
        // Counting first lets each PrimitiveEx be created at its exact size. A zero count leaves
        // that field as it was, which is null on a new Model.
        ia = Model.countPrimitive(pol, lig, nor);
        if (ia[0] != 0)// 表面TESTURE
        {
            this.m_prTN = Model.createPrimitive(pol, lig, nor, 3, param, ia[0]);
        }
        if (ia[1] != 0)// 裏面TESTURE
        {
            this.m_prQN = Model.createPrimitive(pol, lig, nor, 4, param, ia[1]);
        }
        if (ia[2] != 0)// 表面POLYGON
        {
            this.m_prTP = Model.createPrimitive(pol, lig, nor, 3, param | 0x200, ia[2]);
        }
        if (ia[3] != 0)// 裏面POLYGON
        {
            this.m_prQP = Model.createPrimitive(pol, lig, nor, 4, param | 0x200, ia[3]);
        }
        return ia;
    }

    /// <summary>
    /// プリミティブの数を数える
    /// </summary>
    /// <param name="pol">ポリゴン</param>
    /// <param name="lig">ポリゴンのライティング</param>
    /// <param name="nor">法線平均化フラグ</param>
    /// <returns></returns>
    public static int[] countPrimitive(int[] pol, int[] lig, byte nor)
    {
        int[] ia;
        int i;
        int e;

        ia = null;
        ia = new int[4];
        i = 0;
        e = 0;
        // Steps over records by count * 3 + 1 ints, with e as the record index into lig; e.g. pol
        // {3, nine ints, 4, twelve ints}, lig {5, -1}, nor 1 gives {1, 0, 0, 1}.
        while (i < pol.Length)
        {
            if (pol[i] == 3)
            {
                if ((lig[e] < 0) && (nor != 0))
                {
                    ia[2]++;
                }
                else
                {
                    ia[0]++;
                }
            }
            else
            {
                if ((lig[e] < 0) && (nor != 0))
                {
                    ia[3]++;
                }
                else
                {
                    ia[1]++;
                }
            }
            i = i + pol[i] * 3 + 1;
            e++;
        }
        return ia;
    }

    /// <summary>
    /// プリミティブを作成する。
    /// </summary>
    /// <param name="pol">ポリゴン</param>
    /// <param name="lig">ポリゴンのライティング</param>
    /// <param name="nor">法線平均化フラグ</param>
    /// <param name="type"></param>
    /// <param name="param"></param>
    /// <param name="n"></param>
    /// <returns></returns>
    public static PrimitiveEx createPrimitive(int[] pol, int[] lig, byte nor, int type, int param, int n)
    {
        PrimitiveEx pex;
        int i;
        int j;
        int l;
        int k;
        int e;
        int[] ia;

        pex = null;
        pex = new PrimitiveEx(type, param, n);
        // k is the vertex count of the records to copy: 4 when type has bit 4 set, otherwise 3.
        k = 3;
        if ((type & 4) != 0)
        {
            k = 4;
        }
        ia = pex.getVertexArray();
        j = 0;
        e = 0;
        l = 0;
        while (j < pol.Length)
        {
            if (pol[j] != k)
            {
                j = j + (pol[j] * 3 + 1);
                e++;
                continue;
            }
            // A record is kept only if its group matches param: with 0x200 it must have lig < 0
            // and nor != 0, without 0x200 it must not.
            if ((lig[e] < 0) && (nor != 0))
            {
                if ((param & 0x200) == 0)
                {
                    j = j + (pol[j] * 3 + 1);
                    e++;
                    continue;
                }
            }
            else if ((param & 0x200) != 0)
            {
                j = j + (pol[j] * 3 + 1);
                e++;
                continue;
            }
            // Copies the k * 3 coordinates after the count into slot l; n must be at least the
            // number of kept records, as countPrimitive gives.
            for (i = 0; i < (k * 3); i++)
            {
                ia[i + l * k * 3] = pol[j + 1 + i];
            }
            l++;
            j = j + (pol[j] * 3 + 1);
            e++;
            continue;
        }
        // Normals are computed only for the 0x200 group and only when nor is set.
        if ((nor != 0) && ((param & 0x200) != 0))
        {
            Model.createNormalArray((Primitive)pex);
        }
        return pex;
    }

    // （法線平均化対処）プリミティブの１つ分の法線ベクトルを求める
    public static Vector3D createNormalArray(int[] ia, int idx)
    {
        Vector3D a;
        Vector3D b;

        a = null;
        b = null;
        // Uses only the first three vertices from idx, with edges v1 - v0 and v2 - v0, and returns
        // a after a.cross(b). E.g. (0,0,0), (1,0,0), (0,1,0) give edges (1,0,0) and (0,1,0) and a
        // normal along (0,0,1).
        a = new Vector3D((float)(ia[idx + 3] - ia[idx]), (float)(ia[idx + 4] -
            ia[idx + 1]), (float)(ia[idx + 5] - ia[idx + 2]));
        b = new Vector3D((float)(ia[idx + 6] - ia[idx]), (float)(ia[idx + 7] -
            ia[idx + 1]), (float)(ia[idx + 8] - ia[idx + 2]));
        a.cross(b);// 法線ベクトルを求める
        return a;
    }

    /// <summary>
    /// ポリゴンの法線の計算を行う
    /// </summary>
    /// <param name="pri"></param>
    public static void createNormalArray(Primitive pri)
    {
        int i;
        int[] ia;
        Vector3D v3d;
        int j;

        ia = null;
        v3d = null;
        // Stride per primitive in the vertex array: 9 ints for 3 vertices, 12 for 4.
        j = 9;
        if (pri.getPrimitiveType() == 4)
        {
            j = 12;
        }
        ia = pri.getNormalArray();
        for (i = 0; i < pri.size(); i++)
        {
            v3d = Model.createNormalArray(pri.getVertexArray(), i * j);
            // Stored as fixed point with 4096 for 1.0, so (0,0,1) becomes (0,0,4096), before
            // Primitive.normalize is called at offset i * 3.
            ia[i * 3] = (int)(v3d.getX() * 4096d);
            ia[i * 3 + 1] = (int)(v3d.getY() * 4096d);
            ia[i * 3 + 2] = (int)(v3d.getZ() * 4096d);
            Primitive.normalize(ia, i * 3);
        }
    }

    public void setColor(int[] ia)
    {
        // Stores the color and flag pairs read by useColor(int).
        this.m_clr = ia;
    }

    /// <summary>
    /// POLYGON用カラー配列セット
    /// </summary>
    /// <param name="pri">対象のプリミティブ</param>
    /// <param name="pol">Polygonデータ</param>
    /// <param name="lig">ポリゴンのライティング</param>
    /// <param name="nor">法線平均化フラグ</param>
    /// <param name="col">参照するカラー配列</param>
    /// <param name="ptp">POLYGONか判定するための値</param>
    /// <param name="pno">ポリゴンの有無をチェックするための値</param>
    public static void setColor(Primitive pri, int[] pol, int[] lig, byte nor, int[] col, int ptp, byte pno)
    {
        int f;
        int i;
        int e;
        int d;
        int[] ia;
        bool bl;

        // i is the record index into lig and col, and e is the next slot in the color array. col
        // has one color for every record in pol, but only records matching ptp and the pno group
        // are copied, packed in order; e.g. records 3, 4, 3 with ptp 3 and no 0x200 records copy
        // col[0] and col[2] into slots 0 and 1.
        ia = pri.getColorArray();
        d = 0;
        e = 0;
        f = 0;
        i = 0;
        while (f < pol.Length)
        {
            d = pol[f];

            f = f + 1;
            bl = false;
            if (d == ptp)
            {
                bl = true;
            }
            if (!bl)
            {
                f = f + (d * 3);
                i++;
                continue;
            }
            // pno 0 takes records outside the group with lig < 0 and nor != 0, and any other pno
            // takes those inside it, the same split createPrimitive makes.
            if ((lig[i] < 0) && (nor != 0))
            {
                if (pno == 0)// POLYGONなし
                {
                    f = f + (d * 3);
                    i++;
                    continue;
                }
            }
            else if (pno != 0)// POLYGONあり
            {
                f = f + (d * 3);
                i++;
                continue;
            }
            ia[e] = col[i];
            e++;
            f = f + (d * 3);
            i++;
            continue;
        }
    }

    /// <summary>
    /// POLYGON用テクスチャー配列セット
    /// </summary>
    /// <param name="pri">Primitiveのオブジェクト</param>
    /// <param name="pol">POLYGONのデータ</param>
    /// <param name="lig">ポリゴンのライティング</param>
    /// <param name="nor">法線平均化フラグ</param>
    /// <param name="coo">参照するテクスチャー配列</param>
    /// <param name="ptp">POLYGONか判定するための値</param>
    /// <param name="pno">ポリゴンの有無をチェックするための値</param>
    public static void setTextureCoord(Primitive pri, int[] pol, int[] lig, byte nor, int[] coo, int ptp, byte pno)
    {
        int i;
        int h;
        int g;
        int f;
        int j;
        int e;
        int[] ia;
        bool bl;

        // coo has 2 values per vertex for every record in pol, so e advances by f * 2 even for
        // skipped records; g counts written primitives, each taking ptp * 2 values. E.g. a
        // triangle that follows one skipped quad reads coo[8] to coo[13].
        ia = pri.getTextureCoordArray();
        f = 0;
        g = 0;
        h = 0;
        j = 0;
        e = 0;
        while (h < pol.Length)
        {
            f = pol[h];

            h = h + 1;
            bl = false;
            if (f == ptp)
            {
                bl = true;
            }
            if (!bl)
            {
                h = h + (f * 3);
                j++;
                e = e + (f * 2);
                continue;
            }
            if ((lig[j] < 0) && (nor != 0))
            {
                if (pno == 0)// POLYGONなし
                {
                    h = h + (f * 3);
                    j++;
                    e = e + (f * 2);
                    continue;
                }
            }
            else if (pno != 0)// POLYGONあり
            {
                h = h + (f * 3);
                j++;
                e = e + (f * 2);
                continue;
            }
            for (i = 0; i < (f * 2); i++)
            {
                ia[g * ptp * 2 + i] = coo[e + i];
            }
            g++;
            h = h + (f * 3);
            j++;
            e = e + (f * 2);
            continue;
        }
    }

    /// <summary>
    /// カラーを切替える
    /// </summary>
    /// <param name="n">指定番号</param>
    /// <param name="c">RGBカラーコード</param>
    public void useColor(int n, int c)
    {
        int ia;
        int i;

        // n counts across m_prTP first and then m_prQP, so with 5 polygons in m_prTP an n of 7
        // sets index 2 of m_prQP. Without m_prQP, the index is written into both m_prTN and m_prQN
        // where present; without m_prTP, n is used unchanged.
        i = n;
        if (this.m_prTP != null)
        {
            ia = this.m_prTP.size();
            if (i < ia)// 表面POLYGON
            {
                this.m_prTP.getColorArray()[i] = c;
                return;
            }
            i = i - ia;
        }
        if (this.m_prQP != null)// 裏面POLYGON
        {
            this.m_prQP.getColorArray()[i] = c;
        }
        else
        {
            if (this.m_prTN != null)// 表面TESTURE
            {
                this.m_prTN.getColorArray()[i] = c;
            }
            if (this.m_prQN != null)// 裏面TESTURE
            {
                this.m_prQN.getColorArray()[i] = c;
            }
        }
    }

    // モデルのＰＬＴデータ３次元描画用カラーインデックス番号に対して基準色（ＲＧＢカラーコードの指定）を設定する
    public void useColor(int d)
    {
        int i;
        int j;

        // Each pair is a color and a flag, and only pairs with a negative flag are applied, using
        // the pair number as the index; e.g. {0xFF0000, -1, 0x00FF00, 0} sets index 0 only.
        for (i = 0; i < this.m_clr.Length; i = i + 2)
        {
            j = this.m_clr[i];
            if (this.m_clr[i + 1] < 0)
            {
                this.useColor(i / 2, j);
            }
        }
    }
}
