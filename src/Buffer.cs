/*
 * A fixed-size character buffer that starts filled with spaces and compares by content, so equal
 * buffers can serve as the same dictionary key. The nested BufferPtr pairs a buffer with an offset
 * and reads token-separated strings forward from it, moving the offset past each token it reads.
 */
using System;

public class Buffer : CompilerUtils.Lengthable
{
    public char[] m_buffer;

    public Buffer(int size)
    {
        m_buffer = new char[size];
        // Fills every slot with a space, so a new buffer reads as spaces, not '\0' characters.
        clear();
    }

    /*
     * returns the total size of the buffer
     */
    public int length()
    {
        return m_buffer.Length;
    }

    /*
     * required for dictionary
     */
    public override bool Equals(object obj)
    {
        if(obj.GetType() != typeof(Buffer))
        {
            return false;
        }

        Buffer b = (Buffer)obj;
        if(m_buffer.Length != b.m_buffer.Length)
        {
            return false;
        }

        // Lengths already match here, so indexing b.m_buffer with i stays in range.
        for (int i = 0; i < m_buffer.Length; ++i)
        {
            if(m_buffer[i] != b.m_buffer[i])
            {
                return false;
            }
        }

        return true;
    }

    /*
     * required for dictionary
     */
    public override int GetHashCode()
    {
        // Adds up the per-character hashes plus the length, so two buffers that Equals calls equal
        // always get the same hash.
        int sum = 0;
        for (int i = 0; i < m_buffer.Length; ++i)
        {
            sum += m_buffer[i].GetHashCode();
        }

        return sum + m_buffer.Length.GetHashCode();
    }

    public override string ToString()
    {
        return "< Buffer length: " + m_buffer.Length + " data: \"" + new string(m_buffer) + "\" >";
    }

    public void clear()
    {
        for (int i = 0; i < m_buffer.Length; ++i)
        {
            m_buffer[i] = ' ';
        }
    }

    public class BufferPtr
    {
        public Buffer m_buffer;
        public int m_offset;

        public BufferPtr(Buffer b, int offset)
        {
            m_buffer = b;
            m_offset = offset;
        }

        public override bool Equals(object obj)
        {
            if (obj.GetType() != typeof(Buffer.BufferPtr))
            {
                return false;
            }

            BufferPtr b = (BufferPtr)obj;
            // Buffer does not overload ==, so this compares references: two pointers are equal
            // only if they share one Buffer instance and one offset.
            return m_buffer == b.m_buffer && m_offset == b.m_offset;
        }
        /*
        * required for dictionary
        */
        public override int GetHashCode()
        {
            return m_offset.GetHashCode() + m_buffer.GetHashCode();
        }
        public override string ToString()
        {
            return "< BufferPtr offset: " + m_offset + " buffer: " + m_buffer.ToString() + " >";
        }

        public string getStringUntilToken(string tok)
        {
            if(m_offset >= m_buffer.m_buffer.Length)
            {
                return String.Empty;
            }

            // Splits only the text from m_offset to the end; vals[0] is everything before the
            // first occurrence of tok, or the whole rest if tok never appears.
            string[] vals = new string(m_buffer.m_buffer, m_offset, m_buffer.m_buffer.Length - m_offset).Split(new string[] { tok }, StringSplitOptions.None);
            string str = vals[0];
            // Example with "ab;cd" and tok ";": from offset 0 this returns "ab" and moves the
            // offset to 3. The next call finds no ";", gets "cd", moves the offset to 6, which is
            // past length 5, and returns empty.
            m_offset += str.Length+tok.Length;

            if(m_offset > m_buffer.m_buffer.Length)
            {
                return String.Empty;
            }

            return str;
        }
    }

}
