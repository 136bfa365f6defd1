namespace App.Sockets
{
    class RequestBuffer
    {
    }
}
