// Client script of the poll edit screens.

// Cuts the text area's value to maxLength characters and shows the message in the element
// messageId while the limit is reached.
function limitTextareaLength(textareaId, maxLength, messageId, message) {
    var area = document.getElementById(textareaId);
    var note = document.getElementById(messageId);
    if (!area)
        return;
    if (area.value.length > maxLength)
        area.value = area.value.substring(0, maxLength);
    if (note)
        note.innerHTML = area.value.length >= maxLength ? message : '';
}
