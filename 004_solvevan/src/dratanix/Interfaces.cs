/*
 * Declares two contracts. DirectBuffer is a buffer with a movable segment and a raw pointer to its
 * memory. HttpConnection is an nsj Connection with a request method, request headers, connect and
 * close, and input and output streams.
 */
namespace dratanix {
    using global::System;
    using global::System.Diagnostics;
    using global::System.Runtime.CompilerServices;
    using global::System.Runtime.InteropServices;

    using global::nsj;



    public interface DirectBuffer {
        void clearSegment();
        int length();
        void setSegment(int offset, int length);
        unsafe void* _getPtr();
    }

    public interface HttpConnection : global::nsj.Connection {
        void close();
        void connect();
        void setRequestMethod(string method); // setRequestMethod("POST"): net48 has no static members in interfaces
        void setRequestProperty(string key, string value);
		
		global::nsj.InputStream   openInputStream();
		global::nsj.OutputStream openOutputStream();
    }
}
