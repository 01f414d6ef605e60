public enum ToastType
{
    rounded, 
    elipsis
}
