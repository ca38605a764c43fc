public class rap_cs : dino_cs
{
}
