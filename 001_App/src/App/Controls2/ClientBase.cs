/*
 * Builds a response message from received bytes. The concrete message type is looked up by name:
 * the request's route plus a suffix that each subclass picks in GetTypeSuffix. That type is
 * created, decoded from the bytes and linked back to the request. Subclasses also supply Post and
 * Reset.
 */
using System;

namespace App.Controls2
{
    /// <summary>
    /// 프로토콜의 namespace와 프로토콜의 이름이 매칭된 테이블
    /// </summary>
    public abstract class ClientBase
    {
        public abstract void Post(IMessage message);

        public abstract void Reset();

        public abstract string GetTypeSuffix(IMessage message, byte[] bytes);
        /// <summary>
        /// 바이트로 부터 프로토콜을 만들어 냅니다 
        /// </summary>
        /// <param name="message"></param>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public IMessage CreateMessage(IMessage message, byte[] bytes)
        {
            // The type name is the route and the suffix joined as they are, so route "A.B." with
            // suffix "Reply" asks Type.GetType for "A.B.Reply". A name that is not
            // assembly-qualified resolves only in the calling assembly or mscorlib. Unresolved or
            // non-IMessage types yield null.
            Type protocol = Type.GetType(message.GetRoute() + GetTypeSuffix(message, bytes));
            if (protocol == null || !typeof(IMessage).IsAssignableFrom(protocol))
            {
                return null;
            }
            System.Reflection.ConstructorInfo constructorInfo;
            // The resolved type needs a public parameterless constructor.
            System.Reflection.ConstructorInfo ci = protocol.GetConstructor(Type.EmptyTypes);
            constructorInfo = ci;
            object[] parameters = Type.EmptyTypes;
            object protoInstance = constructorInfo.Invoke(parameters);

            if (protoInstance is IMessage)
            {
                IMessage protoInst = (IMessage)protoInstance;
                // Decode runs before SetRequest, so the decoded message is filled in before it is
                // linked to the request as its parent.
                protoInst.Decode(bytes);
                protoInst.SetRequest(message);
                return (IMessage)protoInstance;
            }
            else return null;

        }
    }

}
