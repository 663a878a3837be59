namespace UiPath.Word.Activities.Properties {
    internal class Resources : UiPath_Word_Activities {
        public Resources() {
        }
    }
}
