/*
 * Wraps a fixed array of GlobalConstantNet.BufferMaxSize elements behind a public Length. Callers
 * use Length as the limit for BitConvert writes, and the indexer raises it when writing past it.
 */
using System;

namespace XSocketClient
{
    public class CustomerArray<T>
    {
        private T[] Datas=new T[GlobalConstantNet.BufferMaxSize];

        public int Length ;
        public T this[int index]
        {
            get
            {
                if (index >= Datas.Length)
                {
                    throw new Exception("Out of range!");
                }
                return Datas[index];
            }
            set
            {
                // Writes at index BufferMaxSize or beyond are dropped without error, while reads
                // there throw.
                if (index >= Datas.Length)
                {
                    return;
                }
                Datas[index] = value;
                if (index>=Length)
                {
                    Length = index + 1;
                }
                
            }
        }

        public T[] Data
        {
            get { return Datas; }
        }
    }
}
