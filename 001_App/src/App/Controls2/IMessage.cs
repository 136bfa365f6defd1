using App.Strings;
using System;

namespace App.Controls2
{
    /// <summary>
    /// 프로토콜의 정의
    /// </summary>
    public abstract class IMessage
    {
        /// <summary>
        /// 타임 아웃
        /// </summary>
        private const int TIMEOUT = (60 * 1000);


        /// <summary>
        /// 이 프로토콜의 이름
        /// </summary>
        protected string name;

        /// <summary>
        /// 이 프로토콜을 처리하는 객체
        /// </summary>
        protected IRequestHandler target;

        /// <summary>
        /// 이 프로토콜의 namespace
        /// </summary>
        protected string route;

        private object tag;

        private object state;

        /// <summary>
        /// 이 프로토콜의 바이트를 리턴합니다.
        /// </summary>
        /// <returns></returns>
        public abstract byte[] Encode();

        /// <summary>
        /// 이 프로토콜을 바이트로부터 설정합니다.
        /// </summary>
        /// <param name="bytes"></param>
        public abstract void Decode(byte[] bytes);

        public abstract void Decode(byte[] bytes, int offset, int count);

        /// <summary>
        /// UUID
        /// </summary>
        protected string id = Guid.NewGuid().ToString();

        /// <summary>
        /// 타임아웃 시간
        /// </summary>
        protected int timeoutMs = TIMEOUT;

        /// <summary>
        /// 이 메시지를 보냈고, 마지막으로 받아온 시간
        /// </summary>
        protected long lastTouched = AttributeReader.CurrentMillis();

        protected bool acknowledged = false;

        protected IMessage parent = null;

        /// <summary>
        /// 접속할 서버 주소 ("host:port|host:port")
        /// </summary>
        protected string address;

        public IMessage()
        {
        }

        /// <summary>
        /// 이 프로토콜의 이름을 리턴합니다
        /// </summary>
        /// <returns>이름</returns>
        public string GetName()
        {
            return name;
        }

        /// <summary>
        /// 이 프로토콜의 이름을 설정합니다
        /// </summary>
        /// <param name="name"></param>
        public void SetName(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// 이 프로토콜을 처리하는 객체를 리턴합니다.
        /// </summary>
        /// <returns>처리 객체</returns>
        public IRequestHandler GetHandler()
        {
            return target;
        }

        /// <summary>
        /// 이 프로토콜을 처리하는 객체를 설정합니다.
        /// </summary>
        /// <param name="target"></param>
        public void SetHandler(IRequestHandler target)
        {
            this.target = target;
        }

        /// <summary>
        /// 이 프로토콜이 사용하는 namespace를 리턴합니다.
        /// </summary>
        /// <returns>namespace</returns>
        public string GetRoute()
        {
            return route;
        }

        /// <summary>
        /// 이 프로토콜이 사용하는 namespace를 설정합니다.
        /// </summary>
        /// <param name="route"></param>
        public void SetRoute(string route)
        {
            this.route = route;
        }

        public string GetAddress()
        {
            return address;
        }

        public void SetAddress(string address)
        {
            this.address = address;
        }

        /// <summary>
        /// 이 프로토콜의 타임 아웃을 시간(ms) 단위로 리턴합니다.
        /// </summary>
        /// <returns>타임 아웃</returns>
        public int GetTimeoutMs()
        {
            return timeoutMs;
        }

        /// <summary>
        /// 타임 아웃이 나서 호출하면 타임 아웃을 갱신합니다.
        /// </summary>
        public void MarkSent()
        {
            lastTouched = AttributeReader.CurrentMillis();
        }

        /// <summary>
        /// 타임 아웃이 나서 통신을 중단해도 되는지를 확인합니다
        /// </summary>
        /// <returns>타임아웃 유무</returns>
        public bool IsTimedOut()
        {
            return (lastTouched + timeoutMs) < AttributeReader.CurrentMillis();
        }

        /// <summary>
        /// UUID를 리턴합니다
        /// </summary>
        /// <returns></returns>
        public string GetTransactionId()
        {
            return id;
        }

        /// <summary>
        /// UUID를 설정합니다.
        /// </summary>
        /// <param name="id"></param>
        public void SetId(string id)
        {
            this.id = id;
        }

        /// <summary>
        /// 이 프로토콜을 확인됨으로 표시합니다
        /// </summary>
        public void Acknowledge()
        {
            acknowledged = true;
        }

        /// <summary>
        /// 이 프로토콜이 확인됨으로 표시되었는지를 리턴합니다
        /// </summary>
        /// <returns></returns>
        public bool IsSilent()
        {
            return acknowledged;
        }

        public override bool Equals(object other)
        {
            if (other is IMessage)
            {
                return id.Equals(((IMessage)other).id);
            }
            else return base.Equals(other);
        }

        public override int GetHashCode()
        {
            return id == null ? 0 : id.GetHashCode();
        }


        /// <summary>
        /// 이 프로토콜의 상대방 프로토콜을 리턴
        /// </summary>
        /// <returns></returns>
        public IMessage GetParent()
        {
            return parent;
        }

        /// <summary>
        /// 이 프로토콜의 상대방 프로토콜을 설정
        /// </summary>
        /// <param name="parent"></param>
        public void SetRequest(IMessage parent)
        {
            this.parent = parent;
        }

        /// <summary>
        /// 사용자 지정 객체를 리턴
        /// </summary>
        /// <returns>사용자 지정 객체</returns>
        public object GetTag()
        {
            return tag;
        }

        /// <summary>
        /// 사용자 지정 객체를 설정
        /// </summary>
        /// <param name="ob"></param>
        public void SetTag(object ob)
        {
            tag = ob;
        }

        /// <summary>
        /// 사용자 지정 객체2를 리턴
        /// </summary>
        /// <returns>사용자 지정 객체2</returns>
        public object GetState()
        {
            return state;
        }

        /// <summary>
        /// 사용자 지정 객체2를 설정
        /// </summary>
        /// <param name="ob"></param>
        public void SetState(object ob)
        {
            state = ob;
        }
    }

    /// <summary>
    /// 에러 객체
    /// </summary>
    public class ErrorInfo : Exception
    {
        private string m_codeName;

        private string m_message;

        private bool m_flag;

        private bool m_predefined;

        private string m_protocolV2;

        private IMessage m_protocol = null;

        /// <summary>
        /// 정의되지 않는 에러
        /// </summary>
        /// <param name="codeName">에러코드</param>
        /// <param name="message">에러메시지</param>
        /// <param name="exceptionMessage">exception 메시지</param>
        /// <param name="flag">클라이언트의 동작을 멈추어야하는 것을 나타내는 명레이터</param>
        /// <param name="protocol">상대 프로토콜</param>
        public ErrorInfo(string codeName, string message, string exceptionMessage, bool flag, string protocol) : base(message)
        {
            m_codeName=codeName;
            m_message=exceptionMessage;
            m_flag=flag;
            m_predefined = true;
            m_protocolV2=protocol;
        }

        /// <summary>
        /// 정의된 에러
        /// </summary>
        /// <param name="e">일어난 exception</param>
        public ErrorInfo(Exception e) : base(e.Message)
        {
            m_codeName=e.GetType().Namespace + StringTable.GetString59() + e.GetType().Name;
            m_predefined=false;
        }

        /// <summary>
        /// 이 에러의 에러 코드를 문자열로 리턴합니다
        /// </summary>
        /// <returns>에러코드</returns>
        public string GetExceptionType()
        {
            return m_codeName;
        }

        /// <summary>
        /// 이 에러의 에러 메시지를 문자열로 리턴합니다
        /// </summary>
        /// <returns>에러 메시지</returns>
        public string GetContext()
        {
            return m_message;
        }

        /// <summary>
        /// 중단을 나타내는 명레이터를 true/false로 리턴합니다
        /// </summary>
        /// <returns>중단 명레이터</returns>
        public bool IsShowResult()
        {
            return m_flag;
        }

        /// <summary>
        /// 이 에러가 사전 정의된 에러인지를 판단합니다
        /// </summary>
        /// <returns>사전 정의된 에러인지 판단함수</returns>
        public bool IsScriptError()
        {
            return m_predefined;
        }

        /// <summary>
        /// 상대 프로토콜을 리턴합니다. 서버에서만 사용됩니다
        /// </summary>
        /// <returns>상대 프로토콜</returns>
        public IMessage GetRequest()
        {
            return m_protocol;
        }

        /// <summary>
        /// 상대 프로토콜을 설정합니다. 서버에서만 사용됩니다
        /// </summary>
        public void SetTransaction(IMessage protocol)
        {
            m_protocol=protocol;
        }

        /// <summary>
        /// 상대 프로토콜 V2를 리턴합니다. 서버에서만 사용됩니다
        /// </summary>
        /// <returns>상대 프로토콜</returns>
        public string GetDetails()
        {
            return m_protocolV2;
        }
    }
}
