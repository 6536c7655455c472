/*
 * Provides Java-style typed buffers over managed arrays. The abstract Buffer keeps the shared
 * cursor state: capacity, limit, mark and position. Each subclass owns one array of its element
 * type. Relative get and put work at m_pos and advance it, absolute ones take an index and leave
 * the cursor alone, and put of another buffer copies through System.arraycopy. _getPtr pins the
 * current backing array via _pin so native code can be handed a raw address, and ByteBuffer adds
 * least-significant-byte-first int and short packing on its sbyte array.
 */
using System;
using dratanix;

namespace nsj
{
	public abstract class Buffer: Object, DirectBuffer
	{
	/// <summary>
	/// Element count set at construction and reported by length(); the subclasses' capacity()
	/// methods read their array length instead.
	/// </summary>
	public int m_cap;
	/// <summary>
	/// Starts equal to m_cap, and remaining() is m_lim-m_pos, but get and put never compare against
	/// it; only the array bounds stop them.
	/// </summary>
	public int m_lim;
	/// <summary>
	/// Position saved by mark() and restored by reset(); it starts at 0, so reset() before any
	/// mark() returns to 0.
	/// </summary>
	public int m_mark;
	public int m_pos;
	public int capacity()
	{
	int m=m_cap;
	return(m);
	}
	/// <summary>
	/// Gives 1 when remaining() is above 0, else 0; a position set past the limit makes remaining()
	/// negative and also gives 0.
	/// </summary>
	public byte hasRemaining()
	{
	byte b;
	
	if (remaining()>0)
	b=1;
	else
		b=0;
	
	byte n=b;
	return(n);
	}
	public Buffer mark()
	{
	m_mark=m_pos;
	Buffer bb=this;
	return(bb);
	}
	/// <summary>
	/// Sets the position with no range check; a value beyond the array makes the next relative get
	/// or put throw IndexOutOfRangeException.
	/// </summary>
	public Buffer position(int newPosition)
	{
	m_pos=newPosition;
	Buffer m=this;
	return(m);
	}
	public int position()
	{
	int m=m_pos;
	return(m);
	}
	public Buffer limit(int newLimit)
	{
	m_lim=newLimit;
	Buffer m=this;
	return(m);
	}
	public int limit()
	{
	int m=m_lim;
	return(m);
	}
	public int remaining()
	{
	int m=m_lim-m_pos;
	return(m);
	}
	public Buffer reset()
	{
	m_pos=m_mark;
	Buffer m=this;
	return(m);
	}
	public abstract unsafe void* _getPtr();

	/// <summary>
	/// Pins the backing array for _getPtr, so the pointer stays valid while the buffer lives and
	/// keeps that array; a new array (put of an array) is pinned in its place.
	/// </summary>
	private global::System.Runtime.InteropServices.GCHandle m_gch;
	/// <summary>
	/// Keeps at most one pinned handle. If it pins a different array, for example after a put of an
	/// array swapped it, that handle is freed first and the given array is pinned. Repeated calls
	/// with the same array reuse the handle and return the same address.
	/// </summary>
	protected unsafe void* _pin(global::System.Array a)
	{
	if (m_gch.IsAllocated && m_gch.Target != (object)a)
	m_gch.Free();
	if (!m_gch.IsAllocated)
	m_gch = global::System.Runtime.InteropServices.GCHandle.Alloc(a, global::System.Runtime.InteropServices.GCHandleType.Pinned);
	return (void*)m_gch.AddrOfPinnedObject();
	}
	/// <summary>
	/// Releases the pin when the buffer is collected, so a pointer obtained from _getPtr is not
	/// usable after that.
	/// </summary>
	~Buffer()
	{
	if (m_gch.IsAllocated)
	m_gch.Free();
	}

	/// <summary>
	/// The segment hooks do nothing in the base class, and length() returns the construction
	/// capacity.
	/// </summary>
	public virtual void clearSegment()
	{
	}
	public virtual int length()
	{
	int mm=m_cap;
	return(mm);
	}
	public virtual void setSegment(int offset, int length)
	{
	}

	}

	public partial class CharBuffer: Buffer
	{
	private char[] m_wca;
	public override unsafe void* _getPtr()
	{
	return _pin(m_wca);
	}
	
	public CharBuffer(int capacity)
	{
	m_wca=new char[capacity];
	// Limit and capacity both start at the array size and position at 0, so a new buffer is fully
	// writable; the other subclass constructors do the same.
	m_lim=m_cap=capacity;
	}
	/// <summary>
	/// Keeps the caller's array reference, so writes through the buffer show in that array and the
	/// other way round.
	/// </summary>
	public CharBuffer(char[] wca)
	{
	m_wca=wca;
	m_lim=m_cap=wca.Length;
	}
	public static CharBuffer allocate(int capacity)
	{
	CharBuffer cb=new CharBuffer(capacity);
	return(cb);
	}
	public char[] _array()
	{
	return(m_wca);
	}
	/// <summary>
	/// Hides the base capacity() and returns the current array length, which can differ from m_cap
	/// once put(char[]) swaps the array.
	/// </summary>
	public int capacity()
	{
	int m=m_wca.Length;
	return(m);
	}
	public char get(int index)
	{
	char s=m_wca[index];
	return(s);
	}
	public char get()
	{
	char m;
	char t=m_wca[m_pos++];
	m=t;
	return(m);
	}
	public CharBuffer put(int index, char l)
	{
	m_wca[index]=l;
	CharBuffer cb=this;
	return(cb);
	}
	/// <summary>
	/// Copies src.remaining() chars from src's position to this buffer's position and advances only
	/// this position. For example, src at position 2 with limit 5 copies 3 chars and moves this
	/// position from 0 to 3.
	/// </summary>
	public CharBuffer put(CharBuffer src)
	{
	int i=src.remaining();
	System.arraycopy(src.m_wca,src.m_pos,m_wca,m_pos,i);
	m_pos=m_pos+i;
	CharBuffer cb=this;
	return(cb);
	}
	/// <summary>
	/// Replaces the backing array with src itself rather than copying; position, limit and m_cap
	/// stay as they were, and the next _getPtr pins the new array.
	/// </summary>
	public CharBuffer put(char[] src)
	{
	m_wca=src;
	CharBuffer cb=this;
	return(cb);
	}
	/// <summary>
	/// Narrows the int to char, so only its low 16 bits are stored.
	/// </summary>
	public CharBuffer put(int s)
	{
	m_wca[m_pos++]=(char)s;
	CharBuffer cb=this;
	return(cb);
	}
	public static CharBuffer wrap(char[] wca)
	{
	CharBuffer cb=new CharBuffer(wca);
	return(cb);
	}
	}

	public partial class DoubleBuffer: Buffer
	{
	private double[] m_da;
	public override unsafe void* _getPtr()
	{
	return _pin(m_da);
	}
	
	public DoubleBuffer(int capacity)
	{
	m_da=new double[capacity];
	m_lim=m_cap=capacity;
	}
	public DoubleBuffer(double[] da)
	{
	m_da=da;
	m_lim=m_cap=da.Length;
	}
	public static DoubleBuffer allocate(int capacity)
	{
	DoubleBuffer db=new DoubleBuffer(capacity);
	return(db);
	}
	public double get(int index)
	{
	double d=m_da[index];
	return(d);
	}
	public double get()
	{
	double d;
	double dd=m_da[m_pos++];
	d=dd;
	return(d);
	}
	public DoubleBuffer put(int index, double f)
	{
	m_da[index]=f;
	DoubleBuffer b=this;
	return(b);
	}
	public DoubleBuffer put(DoubleBuffer src)
	{
	int i=src.remaining();
	System.arraycopy(src.m_da,src.m_pos,m_da,m_pos,i);
	m_pos=m_pos+i;
	DoubleBuffer b=this;
	return(b);
	}
	/// <summary>
	/// Unlike the char, int, long and short array puts, this one copies the whole array in at the
	/// current position and advances it by da.Length.
	/// </summary>
	public DoubleBuffer put(double[] da)
	{
	System.arraycopy(da,0,m_da,m_pos,da.Length);
	m_pos=m_pos+da.Length;
	DoubleBuffer b=this;
	return(b);
	}
	public DoubleBuffer put(double f)
	{
	m_da[m_pos++]=f;
	DoubleBuffer b=this;
	return(b);
	}
	public static DoubleBuffer wrap(double[] a)
	{
	DoubleBuffer b=new DoubleBuffer(a);
	return(b);
	}
	}

	public partial class FloatBuffer: Buffer
	{
	private Single[] m_fa;
	public override unsafe void* _getPtr()
	{
	return _pin(m_fa);
	}
	
	public FloatBuffer(int capacity)
	{
	m_fa=new Single[capacity];
	m_lim=m_cap=capacity;
	}
	public FloatBuffer(Single[] fa)
	{
	m_fa=fa;
	m_lim=m_cap=fa.Length;
	}
	public static FloatBuffer allocate(int capacity)
	{
	FloatBuffer fb=new FloatBuffer(capacity);
	return(fb);
	}
	public Single get(int index)
	{
	Single s=m_fa[index];
	return(s);
	}
	public Single get()
	{
	Single s;
	Single ss=m_fa[m_pos++];
	s=ss;
	return(s);
	}
	public FloatBuffer put(int index, Single f)
	{
	m_fa[index]=f;
	FloatBuffer b=this;
	return(b);
	}
	public FloatBuffer put(FloatBuffer src)
	{
	int i=src.remaining();
	System.arraycopy(src.m_fa,src.m_pos,m_fa,m_pos,i);
	m_pos=m_pos+i;
	FloatBuffer b=this;
	return(b);
	}
	/// <summary>
	/// Copies in and advances the same way as DoubleBuffer.put(double[]).
	/// </summary>
	public FloatBuffer put(Single[] fa)
	{
	System.arraycopy(fa,0,m_fa,m_pos,fa.Length);
	m_pos=m_pos+fa.Length;
	FloatBuffer b=this;
	return(b);
	}
	public FloatBuffer put(Single f)
	{
	m_fa[m_pos++]=f;
	FloatBuffer b=this;
	return(b);
	}
	public static FloatBuffer wrap(Single[] a)
	{
	FloatBuffer b=new FloatBuffer(a);
	return(b);
	}
	}

	public partial class IntBuffer: Buffer
	{
	private int[] m_ia;
	public override unsafe void* _getPtr()
	{
	return _pin(m_ia);
	}
	
	public IntBuffer(int capacity)
	{
	m_ia=new int[capacity];
	m_lim=m_cap=capacity;
	}
	public IntBuffer(int[] ia)
	{
	m_ia=ia;
	m_lim=m_cap=ia.Length;
	}
	public static IntBuffer allocate(int capacity)
	{
	IntBuffer ib=new IntBuffer(capacity);
	return(ib);
	}
	public int[] _array()
	{
	int[] ia=m_ia;
	return(ia);
	}
	public int capacity()
	{
	int m=m_ia.Length;
	return(m);
	}
	public int get(int index)
	{
	int s=m_ia[index];
	return(s);
	}
	public int get()
	{
	int s;
	int t=m_ia[m_pos++];
	s=t;
	return(s);
	}
	public IntBuffer put(int index, int i)
	{
	m_ia[index]=i;
	IntBuffer ib=this;
	return(ib);
	}
	public IntBuffer put(IntBuffer src)
	{
	int i=src.remaining();
	System.arraycopy(src.m_ia,src.m_pos,m_ia,m_pos,i);
	m_pos=m_pos+i;
	IntBuffer ib=this;
	return(ib);
	}
	/// <summary>
	/// Swaps in src as the backing array, as CharBuffer.put(char[]) does.
	/// </summary>
	public IntBuffer put(int[] src)
	{
	m_ia=src;
	IntBuffer ib=this;
	return(ib);
	}
	public IntBuffer put(int s)
	{
	m_ia[m_pos++]=s;
	IntBuffer ib=this;
	return(ib);
	}
	public static IntBuffer wrap(int[] ia)
	{
	IntBuffer ib=new IntBuffer(ia);
	return(ib);
	}
	}

	public partial class LongBuffer: Buffer
	{
	private long[] m_la;
	public override unsafe void* _getPtr()
	{
	return _pin(m_la);
	}
	
	public LongBuffer(int capacity)
	{
	m_la=new long[capacity];
	m_lim=m_cap=capacity;
	}
	public LongBuffer(long[] la)
	{
	m_la=la;
	m_lim=m_cap=la.Length;
	}
	public static LongBuffer allocate(int capacity)
	{
	LongBuffer lb=new LongBuffer(capacity);
	return(lb);
	}
	public long[] _array()
	{
	long[] s=m_la;
	return(s);
	}
	public int capacity()
	{
	int m=m_la.Length;
	return(m);
	}
	public long get(int index)
	{
	long l=m_la[index];
	return(l);
	}
	public long get()
	{
	long l;
	long ll=m_la[m_pos++];
	l=ll;
	return(l);
	}
	public LongBuffer put(int index, long l)
	{
	m_la[index]=l;
	LongBuffer lb=this;
	return(lb);
	}
	public LongBuffer put(LongBuffer src)
	{
	int i=src.remaining();
	System.arraycopy(src.m_la,src.m_pos,m_la,m_pos,i);
	m_pos=m_pos+i;
	LongBuffer lb=this;
	return(lb);
	}
	public LongBuffer put(long[] src)
	{
	m_la=src;
	LongBuffer lb=this;
	return(lb);
	}
	/// <summary>
	/// Widens the int to long, stores it at the position and advances the position.
	/// </summary>
	public LongBuffer put(int s)
	{
	m_la[m_pos++]=s;
	LongBuffer lb=this;
	return(lb);
	}
	public static LongBuffer wrap(long[] la)
	{
	LongBuffer lb=new LongBuffer(la);
	return(lb);
	}
	}

	public partial class ShortBuffer: Buffer
	{
	private short[] m_sa;
	public override unsafe void* _getPtr()
	{
	return _pin(m_sa);
	}
	
	public ShortBuffer(int capacity)
	{
	m_sa=new Int16[capacity];
	m_lim=m_cap=capacity;
	}
	public ShortBuffer(short[] sa)
	{
	m_sa=sa;
	m_lim=m_cap=sa.Length;
	}
	public static ShortBuffer allocate(int capacity)
	{
	ShortBuffer sb=new ShortBuffer(capacity);
	return(sb);
	}
	public short[] _array()
	{
	short[] s=m_sa;
	return(s);
	}
	public int capacity()
	{
	int m=m_sa.Length;
	return(m);
	}
	public Int16 get(int index)
	{
	Int16 s=m_sa[index];
	return(s);
	}
	public Int16 get()
	{
	Int16 s;
	Int16 ss=m_sa[m_pos++];
	s=ss;
	return(s);
	}
	public ShortBuffer put(int index, Int16 s)
	{
	m_sa[index]=s;
	ShortBuffer b=this;
	return(b);
	}
	public ShortBuffer put(ShortBuffer src)
	{
	int i=src.remaining();
	System.arraycopy(src.m_sa,src.m_pos,m_sa,m_pos,i);
	m_pos=m_pos+i;
	ShortBuffer b=this;
	return(b);
	}
	public ShortBuffer put(short[] src)
	{
	m_sa=src;
	ShortBuffer b=this;
	return(b);
	}
	public ShortBuffer put(Int16 s)
	{
	m_sa[m_pos++]=s;
	ShortBuffer b=this;
	return(b);
	}
	public static ShortBuffer wrap(short[] sa)
	{
	ShortBuffer b=new ShortBuffer(sa);
	return(b);
	}
	}

	public partial class ByteBuffer: Buffer
	{
	private sbyte[] m_sba;
	public override unsafe void* _getPtr()
	{
	return _pin(m_sba);
	}
	public static ByteBuffer allocate(int capacity)
	{
	ByteBuffer bb=null;
	bb=new ByteBuffer();
	bb.m_sba=new sbyte[capacity];
	bb.m_lim=bb.m_cap=capacity;
	ByteBuffer b=bb;
	return(b);
	}
	/// <summary>
	/// Builds an ordinary managed sbyte array exactly as allocate does, so the two give identical
	/// buffers.
	/// </summary>
	public static ByteBuffer allocateDirect(int capacity)
	{
	ByteBuffer bb=null;
	bb=new ByteBuffer();
	bb.m_sba=new sbyte[capacity];
	bb.m_lim=bb.m_cap=capacity;
	ByteBuffer b=bb;
	return(b);
	}
	public sbyte[] _array()
	{
	sbyte[] i=m_sba;
	return(i);
	}
	/// <summary>
	/// Returns a new zero-filled buffer sized from the byte count, so 10 bytes give 5 shorts. No
	/// bytes are copied and the two buffers share no storage.
	/// </summary>
	public ShortBuffer asShortBuffer()
	{
	ShortBuffer sb=new ShortBuffer(m_sba.Length/2);
	return(sb);
	}
	/// <summary>
	/// Works like asShortBuffer with 4 bytes per float, so 10 bytes give 2 floats; integer division
	/// drops the odd 2 bytes.
	/// </summary>
	public FloatBuffer asFloatBuffer()
	{
	FloatBuffer fb=new FloatBuffer(m_sba.Length/4);
	return(fb);
	}
	public int capacity()
	{
	int m=m_sba.Length;
	return(m);
	}
	/// <summary>
	/// Ignores bo and returns this; getInt, putInt and putShort always use least-significant byte
	/// first.
	/// </summary>
	public ByteBuffer order(ByteOrder bo)
	{
	ByteBuffer m=this;
	return(m);
	}
	public sbyte get(int index)
	{
	sbyte s=m_sba[index];
	return(s);
	}
	/// <summary>
	/// Builds the int least-significant byte first. The low three bytes go through _getByte as
	/// 0..255 and the top byte through get as signed, which restores the sign. Bytes 01 00 00 FF
	/// give 1 + (-1)*16777216 = -16777215, the int 0xFF000001.
	/// </summary>
	public int getInt(int index)
	{
	int a,bs,cs,ds;
	
	ds=index;
	a=_getByte(ds);
	index++;
	bs=index;
	a=_getByte(bs)*(1<<8) +a;
	index++;
	cs=index;
	a=_getByte(cs)*(1<<16)+a;
	index++;
	a=(get(index))*(1<<24) +a;
	
	int i=a;
	return(i);
	}
	/// <summary>
	/// Maps a signed sbyte back to 0..255, for example -1 to 255 and -128 to 128.
	/// </summary>
	public int _getByte(int index)
	{
	int i=get(index);
	
	if (i<0)i=(i)+(1<<8);
	
	return(i);
	}
	public ByteBuffer put(int index, sbyte b)
	{
	m_sba[index]=b;
	ByteBuffer m=this;
	return(m);
	}
	public ByteBuffer put(ByteBuffer src)
	{
	int i=src.remaining();
	System.arraycopy(src.m_sba,src.m_pos,m_sba,m_pos,i);
	m_pos=m_pos+i;
	ByteBuffer m=this;
	return(m);
	}
	public ByteBuffer put(sbyte b)
	{
	m_sba[m_pos++]=b;
	ByteBuffer m=this;
	return(m);
	}
	/// <summary>
	/// Stores the four bytes at index..index+3, lowest first, shifting value right by 8 after each,
	/// so 0x01020304 is written as 04 03 02 01. The position does not move.
	/// </summary>
	public ByteBuffer putInt(int index, int value)
	{
	int a,bs,cs,ds;
	
	ds=index;
	put(ds,(sbyte)((value)&((1<<8)-1)));
	index++;value=value>>8;
	cs=index;
	put(cs,(sbyte)((value)&((1<<8)-1)));
	index++;value=value>>8;
	bs=index;
	put(bs,(sbyte)((value)&((1<<8)-1)));
	index++;value=value>>8;
	a=index;
	put(a,(sbyte)((value)&((1<<8)-1)));
	index++;value=value>>8;
	
	ByteBuffer m=this;
	return(m);
	}
	/// <summary>
	/// Two-byte form of putInt: 0x1234 is written as 34 then 12.
	/// </summary>
	public ByteBuffer putShort(int index, short value)
	{
	int bs,cs;
	
	cs=index;
	put(cs,(sbyte)((value)&((1<<8)-1)));
	index++;
	value =(short)(value>>8);
	bs=index;
	put(bs,(sbyte)((value)&((1<<8)-1)));
	index++;
	
	ByteBuffer m=this;
	return(m);
	}
	/// <summary>
	/// Keeps the caller's array reference, as the other wrap methods do.
	/// </summary>
	public static ByteBuffer wrap(sbyte[] a)
	{
	ByteBuffer bb=null;
	bb=new ByteBuffer();
	bb.m_sba=a;
	bb.m_lim=bb.m_cap=a.Length;
	ByteBuffer b=bb;
	return(b);
	}
	}

}
