<%@ Page Language="C#" Inherits="action_index" %>
