namespace App.Controls2
{
    /// <summary>
    /// 요청 하나의 진행을 받는 객체
    /// </summary>
    public interface IRequestHandler
    {
        void onStarted(ClientBase client);

        void onEnded(ClientBase client);

        void onExceptionThrown(ClientBase client, ErrorInfo e);

        void onTransactionReceived(ClientBase client, IMessage message);
    }
}
