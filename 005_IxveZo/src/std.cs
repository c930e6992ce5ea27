namespace IxveZo.std
{
	/// <summary>
	/// バイト列（ネイティブの連続メモリ）を指すベクター。先頭と終端の次を指すポインタを持つ。
	/// </summary>
	public unsafe struct ByteVector
	{
		/// <summary>先頭要素</summary>
		public byte* pFirst;
		/// <summary>最終要素の次</summary>
		public byte* pLast;
	}
}
