public enum TemplateEventManagerAutoStartType
{
    Single, 
    Progress
}
